/*
 * Reuses GenericBoolLogicPropControl, overriding only ViewModelType so that the editor is paired
 * with VisibilityBoolLogicProperty.
 */
using CalMAN_Workflow;
using System;
using System.Windows.Controls;
using System.Windows.Markup;

namespace CalUI
{
    public class VisibilityBoolLogicPropControl : GenericBoolLogicPropControl
    {
        public override Type ViewModelType
        {
            get
            {
                return typeof(VisibilityBoolLogicProperty);
            }
           
        }
    }
}
