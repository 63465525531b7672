/*
 * Maps each child window type to the WPF control class that draws it, and builds a new instance of
 * that class on request. GetVisualType holds the whole mapping; GetVisual just instantiates
 * whatever it returns. WorkflowCanvas asks GetVisualType whether a window can be drawn at all
 * before asking for a frame. WorkflowVisualsManager calls both: GetVisualType to decide whether to
 * build, then GetVisual for the frame's content.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using CalMAN_Workflow;

namespace CalUI
{
    /// <summary>
    /// A static class that will return the correct control visuals matching a certain type
    /// </summary>
    public static class   WorkflowVisualsFactory
    {
        /// <summary>
        /// Build a new control that corresponds to the child window in use
        /// </summary>
        /// <param name="windowType"></param>
        /// <returns></returns>
        public static Control GetVisual(ChildWindowTypes windowType)
        {
            // The type is looked up first so that an unmapped window type yields null rather than
            // an exception. Callers such as CreateNewVisuals then get a frame with empty content.
            Type visualType = WorkflowVisualsFactory.GetVisualType(windowType);
            // Activator.CreateInstance needs a public parameterless constructor on the mapped
            // type. The cast throws InvalidCastException if the mapped type is not a Control, so
            // every type returned by GetVisualType must derive from Control.
            return visualType == null ? null : (Control) Activator.CreateInstance(visualType);
        }

        /// <summary>
        /// Get the type of visual that would be created for the Window type provided
        /// </summary>
        /// <param name="windowType"></param>
        /// <returns></returns>
        public static Type GetVisualType(ChildWindowTypes windowType)
        {
            // This switch is the only place that links a window type to its control. A new
            // ChildWindowTypes value needs a case here; otherwise it falls to the default null,
            // and AddCanvasItems quietly draws nothing for it.
            switch (windowType)
            {
                case ChildWindowTypes.Button:
                    return typeof(ActionButtonVisuals);
                case ChildWindowTypes.Slider:
                    return typeof(SuperSlider);
                case ChildWindowTypes.Image:
                    return typeof(ImageWindowVisuals);
                case ChildWindowTypes.DataField:
                    return typeof(DataFieldVisuals);
                case ChildWindowTypes.Label:
                    return typeof(LabelWindowVisuals);
                // Ten chart kinds share one control type, so the factory alone does not tell them
                // apart.
                case ChildWindowTypes.LineChart:
                case ChildWindowTypes.BarChart:
                case ChildWindowTypes.ScatterChart:
                case ChildWindowTypes.XY_Chart:
                case ChildWindowTypes.RadarChart:
                case ChildWindowTypes.CorrelationChart:
                case ChildWindowTypes.ColorSweepChart:
                case ChildWindowTypes.BoxPlot:
                case ChildWindowTypes.HistogramChart:
                case ChildWindowTypes.StackedBarChart:
                    return typeof(LineChart);
                case ChildWindowTypes.SpectrumChart:
                    return typeof(SpectrumChart);
                case ChildWindowTypes._1931_Chart:
                    return typeof(CIE_Chart);
                case ChildWindowTypes._1931_3D_Chart:
                    return typeof(CIE_3D_Chart);
                // These editor types are mapped to null on purpose, the same result as the
                // default. For example, RGB_Editor gives null, so AddCanvasItems skips the window,
                // and GetOrCreateVisual would also return no frame.
                case ChildWindowTypes._1931_Editor:
                case ChildWindowTypes.HueSatLum_Editor:
                case ChildWindowTypes.RGB_Editor:
                    return null;
                case ChildWindowTypes.PatternWindow:
                    return typeof(PatternWindowControl);
                case ChildWindowTypes.DataGrid:
                    return typeof(DatagridControl);
                case ChildWindowTypes.DisplayDataGrid:
                    return typeof(DisplayDatagridControl);
                case ChildWindowTypes.PassFail:
                    return typeof(PassFailWindowVisuals);
                case ChildWindowTypes.Preferences:
                    return typeof(Prefrences);
                case ChildWindowTypes.Logging:
                    return typeof(Logging);
                case ChildWindowTypes.LicenseSettings:
                    return typeof(LicenseSettings);
                case ChildWindowTypes.HardwareSettings:
                    return typeof(HardwareSettingsControl);
                case ChildWindowTypes.DisplayMatchingEditor:
                    return typeof(DisplayMatchingEditor);
                case ChildWindowTypes.GamutTargetEditor:
                    return typeof(GamutTargetEditor);
                case ChildWindowTypes.ProfileMeterControl:
                    return typeof(MeterProfiler);
                case ChildWindowTypes.Disc_IR_Editor:
                    return typeof(Disc_IR_Editor);
                case ChildWindowTypes.ICC_Creator:
                    return typeof(ICC_Creator);
                case ChildWindowTypes.rTextWindow:
                    return typeof(TextWindowControl);
                case ChildWindowTypes.ColorComparatorWindow:
                    return typeof(ColorComparatorControl);
                case ChildWindowTypes.UniformityWindow:
                    return typeof(UniformityChartControl);
                case ChildWindowTypes.ANSIWindow:
                    return typeof(ANSIChartControl);
                case ChildWindowTypes.dECrossCheckWindow:
                    return typeof(DeltaE_CrossCheckVisuals);
                case ChildWindowTypes.ECDISWindow:
                    return typeof(ECDIS_CheckVisuals);
                // Any enum value not listed above lands here and is treated as having no visual,
                // so the canvas skips it.
                default:
                    return null;
            }
        }
    }
}
