using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Forms;
using Cal.CalIO;
using CalAppPlatform;
using CalBinding;

namespace CalMAN_Workflow
{
    /// <summary>
    /// Tells that the mode of the profiler's current profile changed, or another profile became current.
    /// </summary>
    public class ProfileModeChangedEventArgs : EventArgs
    {
        public ProfileModeChangedEventArgs(MeterMode newMode)
        {
            NewMode = newMode;
        }

        public MeterMode NewMode { get; private set; }
    }

    /// <summary>
    /// What a meter profiler view is shown with.
    /// </summary>
    public interface IMeterProfilerDataContext
    {
        MeterProfilerVM ProfilerVM { get; }
    }

    /// <summary>
    /// Makes and keeps the profiles of a target meter. A profile's matrix turns the target's
    /// readings of the source's red, green and blue into the reference meter's readings of them;
    /// it is made into the current profile (a new one when the current is the default).
    /// </summary>
    public partial class MeterProfilerVM : SimpleDependencyObject
    {
        private bool isEditingName;
        private bool notProfiling = true;

        public MeterProfilerVM(CalAppContext appContext)
        {
            TheAppContext = appContext;
            TargetContext = appContext.NewIOContext();
            ReferenceContext = appContext.NewIOContext();
            TargetContext.PropertyChanged += TargetContext_PropertyChanged;
        }

        /// <summary>Raised when the current profile or its mode changes.</summary>
        public event EventHandler<ProfileModeChangedEventArgs> ProfileModeChanged;

        public CalAppContext TheAppContext { get; private set; }

        public ContextManager TheContextManager
        {
            get { return TheAppContext.TheContextManager; }
        }

        /// <summary>The meter profiled, and the source both meters measure.</summary>
        public CalContext TargetContext { get; private set; }

        /// <summary>The meter the target is matched to.</summary>
        public CalContext ReferenceContext { get; private set; }

        public ObservableCollection<MeterProfile> Profiles
        {
            get { return TargetMeter == null ? null : TargetMeter.Profiles; }
        }

        public MeterMode[] Modes
        {
            get { return TargetMeter == null ? null : TargetMeter.Modes; }
        }

        /// <summary>The profile the target's readings are corrected with.</summary>
        public MeterProfile CurrentProfile
        {
            get { return TargetMeter == null ? null : TargetMeter.CurrentProfile; }
            set
            {
                CalMeter meter = TargetMeter;
                if (meter != null && value != null && meter.CurrentProfile != value)
                {
                    meter.CurrentProfile = value;
                    ProfileChanged();
                }
            }
        }

        /// <summary>While true the current profile's name is edited; the default profile's never is.</summary>
        public bool IsEditingName
        {
            get { return isEditingName; }
            set
            {
                value = value && !IsDefault(CurrentProfile);
                if (isEditingName != value)
                {
                    isEditingName = value;
                    if (!value)
                        TargetMeter.SaveProfiles();
                    OnPropertyChanged("IsEditingName");
                }
            }
        }

        /// <summary>False while a profile is being made.</summary>
        public bool NotProfiling
        {
            get { return notProfiling; }
            private set
            {
                notProfiling = value;
                OnPropertyChanged("NotProfiling");
            }
        }

        private CalMeter TargetMeter
        {
            get { return TargetContext.MeterResponse == null ? null : TargetContext.MeterResponse.Meter; }
        }

        /// <summary>Adds an uncorrected profile (a copy of the default's matrix) in the current one's mode and makes it current.</summary>
        public void AddProfile()
        {
            CalMeter meter = TargetMeter;
            if (meter != null)
            {
                var profile = new MeterProfile(Localizer.LOC("Profile") + " " + meter.Profiles.Count, CurrentProfile.ModeUsed, meter.Profiles[0].Matrix.ToArray());
                meter.Profiles.Add(profile);
                meter.SaveProfiles();
                CurrentProfile = profile;
            }
        }

        /// <summary>Removes the current profile, unless it is the default, which then becomes current.</summary>
        public void RemoveProfile()
        {
            CalMeter meter = TargetMeter;
            if (meter != null && !IsDefault(meter.CurrentProfile))
            {
                meter.Profiles.Remove(meter.CurrentProfile);
                meter.SaveProfiles();
                CurrentProfile = meter.Profiles[0];
            }
        }

        /// <summary>Sets the current profile's mode; refused for the default profile and for modes the meter lacks.</summary>
        public bool SetProfileMode(MeterMode mode)
        {
            CalMeter meter = TargetMeter;
            if (meter == null || IsDefault(meter.CurrentProfile) || !meter.Modes.Contains(mode))
                return false;
            meter.CurrentProfile.ModeUsed = mode;
            meter.SaveProfiles();
            ProfileChanged();
            return true;
        }

        /// <summary>Dark-calibrates the meter of the context.</summary>
        public void Calibrate(CalContext context)
        {
            IOManager.Instance.EnqueueSyncCommand(new ContextIOCommand(new MeterCommand(RunType.Meter, MeterCommandTypes.DarkCal), context));
        }

        /// <summary>Both meters read each pattern in turn.</summary>
        public void SinglePassCreation()
        {
            Create(false);
        }

        /// <summary>The reference reads every pattern, then, once the user has placed it, the target.</summary>
        public void DualPassCreation()
        {
            Create(true);
        }

        public override void Dispose()
        {
            TargetContext.PropertyChanged -= TargetContext_PropertyChanged;
            IOManager.Instance.Cancel(TargetContext);
            TargetContext.Dispose();
            ReferenceContext.Dispose();
            base.Dispose();
        }

        private bool IsDefault(MeterProfile profile)
        {
            return TargetMeter == null || profile == TargetMeter.Profiles[0];
        }

        private void Create(bool dualPass)
        {
            if (!NotProfiling)
                return;
            NotProfiling = false;
            var measure = new ProfileMeasurement(ReferenceContext, dualPass);
            ContextIOCommand command = null;
            command = new ContextIOCommand(measure, TargetContext, state => Created(measure, command), null);
            IOManager.Instance.EnqueueSyncCommand(command);
        }

        /// <summary>
        /// Puts the matrix N = R·T⁻¹·P into the profile (P its matrix, T and R the target's and
        /// reference's readings, primaries as columns), so that N times the target's raw reading
        /// gives the reference's.
        /// </summary>
        private void Created(ProfileMeasurement measure, ContextIOCommand command)
        {
            if (command.Error == null)
            {
                if (IsDefault(measure.Profile))
                    AddProfile();
                else
                    CurrentProfile = measure.Profile;
                CurrentProfile.Matrix = Multiply(measure.Correction, measure.Profile.Matrix);
                TargetMeter.SaveProfiles();
            }
            else if (!(command.Error is OperationCanceledException))
                UI_IUserInteraction.ShowUserMessage(command.Error.Message, Localizer.LOC("Meter Profiler"), MessageBoxIcon.Error);
            NotProfiling = true;
        }

        private void ProfileChanged()
        {
            OnPropertyChanged("CurrentProfile");
            EventHandler<ProfileModeChangedEventArgs> handler = ProfileModeChanged;
            if (handler != null && CurrentProfile != null)
                handler(this, new ProfileModeChangedEventArgs(CurrentProfile.ModeUsed));
        }

        private void TargetContext_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "MeterResponse")
            {
                OnPropertyChanged("Profiles");
                OnPropertyChanged("Modes");
                ProfileChanged();
            }
        }

        private static double[] Multiply(double[] a, double[] b)
        {
            return Enumerable.Range(0, 9).Select(i => Enumerable.Range(0, 3).Sum(k => a[i / 3 * 3 + k] * b[k * 3 + i % 3])).ToArray();
        }

        private static double[] Inverse(double[] m)
        {
            double[] c =
            {
                m[4] * m[8] - m[5] * m[7], m[2] * m[7] - m[1] * m[8], m[1] * m[5] - m[2] * m[4],
                m[5] * m[6] - m[3] * m[8], m[0] * m[8] - m[2] * m[6], m[2] * m[3] - m[0] * m[5],
                m[3] * m[7] - m[4] * m[6], m[1] * m[6] - m[0] * m[7], m[0] * m[4] - m[1] * m[3]
            };
            double det = m[0] * c[0] + m[1] * c[3] + m[2] * c[6];
            if (Math.Abs(det) < 1e-12)
                throw new InvalidOperationException("The target meter's readings of the primaries are not independent");
            return c.Select(v => v / det).ToArray();
        }

        /// <summary>
        /// Shows red, green and blue on the target context's source and reads them with the
        /// reference and target meters: matrices with the primaries' XYZ as columns.
        /// </summary>
        private class ProfileMeasurement : IIOHardwareAction
        {
            private readonly CalContext reference;
            private readonly bool dualPass;

            public ProfileMeasurement(CalContext reference, bool dualPass)
            {
                this.reference = reference;
                this.dualPass = dualPass;
            }

            /// <summary>R·T⁻¹: the reference's readings times the inverse of the target's.</summary>
            public double[] Correction { get; private set; }
            /// <summary>The target's profile during the readings.</summary>
            public MeterProfile Profile { get; private set; }

            public void Execute(CalContext context)
            {
                SourceHardwareResponse source = context.SourceResponse;
                MeterHardwareResponse target = context.MeterResponse, referenceMeter = reference.MeterResponse;
                if (source == null || target == null || referenceMeter == null)
                    throw new InvalidOperationException(Localizer.LOC("A source, a reference meter and a target meter are needed"));
                Profile = target.Meter.CurrentProfile;
                var readings = new double[9];
                var targetReadings = new double[9];
                Read(source, referenceMeter, readings, !dualPass ? target : null, targetReadings);
                if (dualPass)
                {
                    if (UI_IUserInteraction.GetUserResponse(Localizer.LOC("Place the target meter where the reference meter was"), Localizer.LOC("Meter Profiler"),
                        MessageBoxButtons.OKCancel, MessageBoxIcon.Information) != DialogResult.OK)
                        throw new OperationCanceledException();
                    Read(source, target, targetReadings, null, null);
                }
                Correction = Multiply(readings, Inverse(targetReadings));
            }

            private static void Read(SourceHardwareResponse source, MeterHardwareResponse meter, double[] into, MeterHardwareResponse second, double[] secondInto)
            {
                for (int c = 0; c < 3; c++)
                {
                    source.Source.ShowPattern(new RGB_SourcePattern { RedLevel = c == 0 ? 255 : 0, GreenLevel = c == 1 ? 255 : 0, BlueLevel = c == 2 ? 255 : 0, Is8Bit = true, CommandWindowSize = 10 });
                    Column(meter.Meter.Read(), into, c);
                    if (second != null)
                        Column(second.Meter.Read(), secondInto, c);
                }
            }

            private static void Column(MeasureDataPoint reading, double[] into, int c)
            {
                into[c] = reading.X;
                into[3 + c] = reading.Y;
                into[6 + c] = reading.Z;
            }
        }
    }
}
