/*
 * Base class for the statement editors. It declares two bubbling routed events, AddCompareLogic
 * and RemoveCompareLogic, each with a CLR event wrapper that adds or removes handlers on the
 * element.
 */
using CalAppPlatform;
using CalMAN_Workflow;
using System.Windows;

namespace CalUI
{
	public class StatementEditorBase : System.Windows.Controls.UserControl
	{
		/// <summary>
		/// Registered with UserControl as the owner type. Bubble routing lets the event travel up
		/// to ancestor elements.
		/// </summary>
		public static readonly RoutedEvent AddCompareLogicEvent =
			   EventManager.RegisterRoutedEvent("AddCompareLogic", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(System.Windows.Controls.UserControl));

		public event RoutedEventHandler AddCompareLogic
		{
			add { AddHandler(AddCompareLogicEvent, value); }
			remove { RemoveHandler(AddCompareLogicEvent, value); }

		}

		public static readonly RoutedEvent RemoveCompareLogicEvent =
			   EventManager.RegisterRoutedEvent("RemoveCompareLogic", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(System.Windows.Controls.UserControl));

        public event RoutedEventHandler RemoveCompareLogic
        {
            add { this.AddHandler(RemoveCompareLogicEvent, value); }
            remove { this.RemoveHandler(RemoveCompareLogicEvent, value); }
        }
    }
}
