using System.Collections.ObjectModel;
using System.Xml.Serialization;
using Cal.CalIO;
using CalBinding;

namespace CalMAN_Workflow
{
    /// <summary>
    /// A tab of a layout or a page of a report: a page of child windows.
    /// </summary>
    public abstract partial class DataHistoryReportPageBase : WorkflowComponent
    {
        [XmlIgnore]
        public abstract ObservableCollection<ChildWindow> ChildWindows { get; }
    }

    /// <summary>
    /// One data set measured on a layout (a tab of the layout): the layout's child windows
    /// showing the data held in calContext.
    /// </summary>
    public partial class DataHistory : DataHistoryReportPageBase
    {
        public static readonly SimpleDependencyProperty calContextProperty = SimpleDependencyProperty.Register("calContext", typeof(CalContext), typeof(DataHistory));

        /// <summary>
        /// The measured data of this history: an IO context of the application, made when first
        /// read once the history belongs to a workflow, with the data a data file held.
        /// </summary>
        [XmlIgnore]
        public CalContext calContext
        {
            get
            {
                var context = (CalContext)GetValue(calContextProperty);
                if (context == null && MainAppContext != null)
                {
                    context = MainAppContext.NewIOContext();
                    RestoreData(context);
                    SetValue(calContextProperty, context);
                }
                return context;
            }
            set { SetValue(calContextProperty, value); }
        }

        [XmlIgnore]
        public override ObservableCollection<ChildWindow> ChildWindows
        {
            get
            {
                var layout = Parent as Layout;
                return layout == null ? new ObservableCollection<ChildWindow>() : layout.ChildWindows;
            }
        }

        /// <summary>
        /// Drops the measured data: the history starts over with an empty data set.
        /// </summary>
        public override void ClearData()
        {
            pendingData = null;
            calContext = null;
            DataChanged();
        }
    }

    /// <summary>
    /// A page of a report, holding its own child windows. They are made from their saved
    /// form when first asked for, or earlier by its report's RestoreQueue.
    /// </summary>
    public partial class ReportPage : DataHistoryReportPageBase
    {
        private readonly ObservableCollection<ChildWindow> childWindows;
        private ChildWindowSaved[] pendingWindows;

        public ReportPage()
        {
            childWindows = new OwnedCollection<ChildWindow>(this);
        }

        [XmlIgnore]
        public override ObservableCollection<ChildWindow> ChildWindows
        {
            get
            {
                RestoreWindows();
                return childWindows;
            }
        }

        /// <summary>
        /// The child windows in their saved form.
        /// </summary>
        [XmlArray("ChildWindows"), XmlArrayItem("ChildWindow")]
        public ChildWindowSaved[] SavedChildWindows
        {
            get { return pendingWindows ?? ChildWindowSaved.Save(childWindows); }
            set { pendingWindows = value; }
        }

        internal void RestoreWindows()
        {
            ChildWindowSaved[] saved = pendingWindows;
            if (saved != null)
            {
                pendingWindows = null;
                ChildWindowSaved.Restore(childWindows, saved);
            }
        }
    }
}
