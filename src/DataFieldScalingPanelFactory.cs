/*
 * Wraps a data field's inner control in the container that carries out the window's selected
 * scaling mode. DataFieldInnerContentsFacotry builds the inner control first and may overwrite
 * SelectedScaling, so this must run after it to see the final mode.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using CalMAN_Workflow;
using Cal.CalIO;

namespace CalUI
{
    public partial class DataFieldVisuals
    {
        /// <summary>
        /// a factory class to control the scaling stretching elements 
        /// </summary>
        public static class DataFieldScalingPanelFactory
        {
            public static FrameworkElement GetFinalVisuals(DataFieldWindow targetWindow, FrameworkElement innerContnet)
            {
                FrameworkElement panel = null;
                switch (targetWindow.ScalingProp.SelectedScaling)
                {
                    case ScalingTypes.Scaling:
                        // The Viewbox scales the content uniformly to fit, keeping its aspect
                        // ratio, and pins it to the left edge.
                        panel = new Viewbox() { Stretch = Stretch.Uniform, HorizontalAlignment = HorizontalAlignment.Left, Child = innerContnet, };
                        break;
                    case ScalingTypes.MultiLine:
                        // Both multi-line modes get the same vertical-only scroll viewer.
                        // Horizontal scrolling is disabled, so content is laid out at the
                        // available width.
                        panel = new ScrollViewer() { HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled, VerticalScrollBarVisibility = ScrollBarVisibility.Auto, Content = innerContnet, };
                        break;
                    case ScalingTypes.MultiLineStretch:
                        panel = new ScrollViewer() { HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled, VerticalScrollBarVisibility = ScrollBarVisibility.Auto, Content = innerContnet, };
                        break;
                    default:
                        // Any other mode uses MultiScaleTypeStretchBox, including the Stretch mode
                        // that selection lists and checkboxes are forced into.
                        panel = new MultiScaleTypeStretchBox() { StrecthContent = innerContnet };                                   
                        break;
                }
                return panel;
            }
        }
    }
}
