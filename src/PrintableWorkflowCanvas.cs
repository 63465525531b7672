/*
 * Builds a print variant of the workflow canvas. It lays resources from a print resource
 * dictionary over its own resources, does a full refresh once loaded, and turns away two child
 * window types before falling back to the base check.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;

namespace CalUI
{
    class PrintableWorkflowCanvas : WorkflowCanvas
    {
        public PrintableWorkflowCanvas() : base(true) // flag is to tell the base class that this version of the control is being used for printing
        {
            Loaded += PrintableWorkflowCanvas_Loaded;

            var printResources = new ResourceDictionary { Source = new Uri("pack://application:,,,/CalUI;component/XamlStyles/PrintBrushes.xaml") };
            // Every non-brush resource is copied. A solid brush is copied only when its colour is
            // not fully transparent white, so for those keys the control keeps whatever value it
            // would otherwise resolve.
            foreach (var key in printResources.Keys)
            {
                if (printResources[key] is SolidColorBrush)
                {
                    if((printResources[key] as SolidColorBrush).Color != Color.FromArgb(0, 255, 255, 255))
                    {
                        Resources[key] = printResources[key];
                    }
                }
                else
                {
                    Resources[key] = printResources[key];
                }
            }
        }

        private void PrintableWorkflowCanvas_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs on Loaded, after the constructor's resource overrides are in place, so the full
            // redraw picks them up.
            DoFullRefresh();
        }

        protected override bool IsSupportedWindowType(CalMAN_Workflow.ChildWindowTypes widowType)
        {
            switch (widowType)
            {
                // These two types are rejected here. Every other type falls through to the base
                // rule.
                case CalMAN_Workflow.ChildWindowTypes.ColorSpaceVector:
                case CalMAN_Workflow.ChildWindowTypes.GammaColumns:
                    return false;
            }

            return base.IsSupportedWindowType(widowType);
        }
    }
}
