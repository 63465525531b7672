/*
 * Multi-value converter that picks, from a list of workflow infos, the one whose Path equals the
 * report workflow's OriginalWorkflowBaseFullPath. It returns null when the inputs do not have the
 * expected shape or when no path matches, and converting back always yields null.
 */
namespace CalUI
{
    using System;
    using System.Linq;
    using System.Windows.Data;
    using CalMAN_Workflow;
    using System.Collections.ObjectModel;
    using System.Globalization;

    public class WFSelectorConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            WorkflowInfo infoVal = null;

            // The checks use exact types: there must be exactly two values, a
            // ReadOnlyCollection<WorkflowInfo> followed by a ReportWorkflow. Subclasses fail the
            // test, and a null value throws from GetType.
            if (values.Count() == 2 &&
                values[0].GetType() == typeof(ReadOnlyCollection<WorkflowInfo>) &&
                values[1].GetType() == typeof(ReportWorkflow))
            {
                ReadOnlyCollection<WorkflowInfo> wfInfos = values[0] as ReadOnlyCollection<WorkflowInfo>;
                ReportWorkflow rwf = values[1] as ReportWorkflow;

                // FirstOrDefault returns the first match if several infos share the path, and null
                // if none do.
                infoVal = wfInfos.FirstOrDefault(wfi => wfi.Path == rwf.OriginalWorkflowBaseFullPath);
            }

            return infoVal;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
