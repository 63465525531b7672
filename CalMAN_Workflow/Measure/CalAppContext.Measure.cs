using System;
using System.Globalization;
using System.Linq;
using Cal.CalIO;
using CalAppPlatform;

namespace CalAppPlatform
{
    public partial interface IUI_Provider
    {
        /// <summary>The main window's hardware status strip.</summary>
        CalMAN_Workflow.IHardwaresStatusUI HardwareUI { get; }
    }
}

namespace CalMAN_Workflow
{
    public partial interface IHardwaresStatusUI
    {
        /// <summary>Opens the strip's panel of the given kind (closes it when that one is open).</summary>
        void SetFlyOut(HardwareFlyoutType newFlyOutType);
    }

    /// <summary>
    /// The Meter, Source, Options and ApplicationShell actions: reads of the current run's points
    /// into the data of the selected layout's history, stepping through the run, and the panels.
    /// </summary>
    public abstract partial class CalAppContext
    {
        private MeasureRun currentDataSet;
        private object continuousRead;

        /// <summary>The run the Meter actions read and the Source actions and the slider step through.</summary>
        public MeasureRun CurrentDataSet
        {
            get { return currentDataSet ?? (currentDataSet = new MeasureRun(this)); }
        }

        private static void SetMeasureActions()
        {
            AppActions.SetAgentHandler(ActionAgents.Meter, a => a.AppContext.PerformMeterAction(a));
            AppActions.SetAgentHandler(ActionAgents.Source, a => a.AppContext.CurrentDataSet.SelectedIndex += (SourceActions)a.Action == SourceActions.Next ? 1 : -1);
            AppActions.SetAgentHandler(ActionAgents.Options, a => a.AppContext.ShowPreferences());
            AppActions.SetAgentHandler(ActionAgents.ApplicationShell, a =>
            {
                if (UI_Provider.Provider != null && UI_Provider.Provider.HardwareUI != null)
                {
                    UI_Provider.Provider.HardwareUI.SetFlyOut(HardwareFlyoutType.Meter_Calibration);
                }
            });
        }

        /// <summary>
        /// ReadSingle reads the point picked; ReadSingleGrayscale a grey window at the percent given,
        /// else at the level picked; ReadContinuous the point picked again and again until Stop;
        /// ReadAll every point of the run; BlackRead black. Stop drops the reads waiting.
        /// </summary>
        private void PerformMeterAction(DecodedAppAction action)
        {
            CalContext context = MeasureContext(action.IOContext);
            MeasureRun run = CurrentDataSet;
            switch ((MeterActions)action.Action)
            {
                case MeterActions.Stop:
                    continuousRead = null;
                    IOManager.Instance.Cancel(context);
                    break;
                case MeterActions.ReadContinuous:
                    Read(context, InCell(run.Read(run.SelectedIndex, false)), continuousRead = new object());
                    break;
                case MeterActions.ReadSingleGrayscale:
                    Read(context, InCell(action.Arguments.Length > 0 ? run.GrayRead(double.Parse(action.Arguments[0], CultureInfo.InvariantCulture)) : run.Read(run.SelectedIndex, true)), null);
                    break;
                case MeterActions.ReadAll:
                    for (int i = 0; i < run.AvailableIndexes.Length; i++)
                    {
                        Read(context, InCell(run.Read(i, false)), null);
                    }
                    break;
                case MeterActions.BlackRead:
                    Read(context, InCell(run.GrayRead(0)), null);
                    break;
                default:
                    Read(context, InCell(run.Read(run.SelectedIndex, false)), null);
                    break;
            }
        }

        /// <summary>Queues the showing of a point's pattern.</summary>
        internal void ShowPoint(PointRead show)
        {
            show.ShowOnly = true;
            IOManager.Instance.EnqueueSyncCommand(new ContextIOCommand(show, MeasureContext(null)));
        }

        /// <summary>The data reads go into: that of the selected history of the selected layout, else fallback.</summary>
        private CalContext MeasureContext(CalContext fallback)
        {
            Workflow workflow = CurrentWorkflow;
            Layout layout = workflow == null || workflow.SelectedCategory == null ? null : workflow.SelectedCategory.SelectedLayout;
            var history = layout == null ? null : layout.SelectedHistory as DataHistory;
            return history != null ? history.calContext : fallback ?? CurrentIOContext;
        }

        /// <summary>The read, measuring the current cell when the selected layout has a uniformity (or ANSI) grid.</summary>
        private PointRead InCell(PointRead read)
        {
            Workflow workflow = CurrentWorkflow;
            Layout layout = workflow == null || workflow.SelectedCategory == null ? null : workflow.SelectedCategory.SelectedLayout;
            UniformityWindow grid = layout == null ? null : layout.ChildWindows.OfType<UniformityWindow>().FirstOrDefault();
            if (grid != null)
            {
                grid.Place(read);
            }
            return read;
        }

        /// <summary>
        /// Queues a read in the context's IO; once in, its reading is stored as the point (on the
        /// queuing thread) and, while token is the continuous read, the point is read again.
        /// </summary>
        private void Read(CalContext context, PointRead read, object token)
        {
            IOManager.Instance.EnqueueSyncCommand(new ContextIOCommand(read, context, state =>
            {
                if (read.Reading == null)
                {
                    return;
                }
                read.Point.SetMeasured(read.Reading.X, read.Reading.Y, read.Reading.Z);
                read.Point.Spectrum = read.Reading.Spectrum;
                Store(context, read.Point);
                if (CurrentWorkflow != null)
                {
                    CurrentWorkflow.IsDataDirty = true;
                }
                if (token != null && token == continuousRead)
                {
                    Read(context, read, token);
                }
            }, null));
        }

        /// <summary>
        /// Adds a measured point to the context's data, replacing one of the same label. Targets are
        /// scaled to the white, the luminance of the data's White 100% point, which every point
        /// carries; until it is read they stay relative to white.
        /// </summary>
        private static void Store(CalContext context, MeasureDataPoint point)
        {
            CalDataSet set = context.GetDataSet(RunType.NONE);
            MeasureDataPoint old = set.Measurements.FirstOrDefault(p => p.Label == point.Label);
            if (old != null)
            {
                set.Measurements.Remove(old);
            }
            double white = set.Measurements.Concat(new[] { point }).Where(p => p.Label == Localizer.LOC("White") + " 100%").Select(p => p.Y).FirstOrDefault();
            foreach (MeasureDataPoint p in set.Measurements.Concat(new[] { point }).Where(p => white > 0 && p.WhiteY != white))
            {
                double k = white / p.WhiteY;
                p.SetTarget(p.Target_X * k, p.Target_Y * k, p.Target_Z * k);
                p.WhiteY = white;
            }
            context.AddMeasurement(RunType.NONE, point);
        }
    }
}
