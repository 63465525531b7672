using System.Collections.Generic;
using Cal.CalIO;

namespace CalMAN_Workflow
{
    /// <summary>
    /// What the licences held permit. Without a licence they are the evaluation user's: the
    /// program's own simulated meter, and nothing that is licensed per item.
    /// </summary>
    public class LicensePermissions
    {
        private LicensePermissions()
        {
            Meters = new MeterLicenses();
            Sources = new SourceLicenses();
            Displays = new DisplayLicenses();
            Gammas = new GammaLicenses();
            Gamuts = new GamutLicenses();
            Features = new FeatureLicenses();
            DB_Features = new DB_FeatureLicenses();
            RunTypes = new RunTypeLicenses();
        }

        /// <summary>
        /// The permissions of an evaluation user, given the simulated meter's ID.
        /// </summary>
        public static LicensePermissions Evaluation(int simulatedMeterID)
        {
            var permissions = new LicensePermissions { IsEval = true };
            permissions.Meters.LicensedMeters.Add(simulatedMeterID, new ItemLicense(simulatedMeterID.ToString(), true));
            return permissions;
        }

        /// <summary>
        /// No licence is held; the program runs as an evaluation.
        /// </summary>
        public bool IsEval { get; private set; }

        public MeterLicenses Meters { get; private set; }
        public SourceLicenses Sources { get; private set; }
        public DisplayLicenses Displays { get; private set; }
        public GammaLicenses Gammas { get; private set; }
        public GamutLicenses Gamuts { get; private set; }
        public FeatureLicenses Features { get; private set; }
        public DB_FeatureLicenses DB_Features { get; private set; }
        public RunTypeLicenses RunTypes { get; private set; }
    }

    /// <summary>
    /// One licensed item (device, gamma, gamut, ...): its key and whether it is enabled.
    /// </summary>
    public class ItemLicense
    {
        public ItemLicense(string key, bool enabled)
        {
            Key = key;
            Enabled = enabled;
        }

        public string Key { get; private set; }
        public bool Enabled { get; private set; }
    }

    /// <summary>
    /// A licensed pattern source; Key is the source's key.
    /// </summary>
    public class SourceLicense : ItemLicense
    {
        public SourceLicense(string key, bool enabled) : base(key, enabled)
        {
        }
    }

    /// <summary>
    /// Licensed meters by meter product ID.
    /// </summary>
    public class MeterLicenses
    {
        public MeterLicenses()
        {
            LicensedMeters = new Dictionary<int, ItemLicense>();
        }

        public Dictionary<int, ItemLicense> LicensedMeters { get; private set; }
    }

    /// <summary>
    /// Licensed sources by the source's device ID.
    /// </summary>
    public class SourceLicenses
    {
        public SourceLicenses()
        {
            LicensedSources = new Dictionary<int, SourceLicense>();
        }

        public Dictionary<int, SourceLicense> LicensedSources { get; private set; }
    }

    /// <summary>
    /// Licensed displays by the display's device ID; each entry's Key is the display's key.
    /// </summary>
    public class DisplayLicenses
    {
        public DisplayLicenses()
        {
            LicensedDisplays = new Dictionary<int, ItemLicense>();
        }

        public Dictionary<int, ItemLicense> LicensedDisplays { get; private set; }
    }

    /// <summary>
    /// Licensed gamma formulas by the formula's integer value.
    /// </summary>
    public class GammaLicenses
    {
        public GammaLicenses()
        {
            LicensedGammas = new Dictionary<int, ItemLicense>();
        }

        public Dictionary<int, ItemLicense> LicensedGammas { get; private set; }
    }

    /// <summary>
    /// Licensed gamuts by the gamut's key.
    /// </summary>
    public class GamutLicenses
    {
        public GamutLicenses()
        {
            LicensedGamuts = new Dictionary<string, ItemLicense>();
        }

        public Dictionary<string, ItemLicense> LicensedGamuts { get; private set; }
    }

    /// <summary>
    /// Licensed run types; a run type not listed is open to all.
    /// </summary>
    public class RunTypeLicenses
    {
        public RunTypeLicenses()
        {
            LicensedRunTypes = new Dictionary<RunType, ItemLicense>();
        }

        public Dictionary<RunType, ItemLicense> LicensedRunTypes { get; private set; }
    }

    /// <summary>
    /// Program features a licence turns on.
    /// </summary>
    public class FeatureLicenses
    {
        /// <summary>
        /// A developer licence, which treats certain instruments as production ones.
        /// </summary>
        public bool IsDeveloperLicense { get; private set; }

        /// <summary>
        /// The user's own (editable) gamuts are offered.
        /// </summary>
        public bool UserGamuts { get; private set; }
    }

    /// <summary>
    /// The calibration database records a licence shows.
    /// </summary>
    public class DB_FeatureLicenses
    {
        public bool IsVisibleClient { get; private set; }
        public bool IsVisibleLocation { get; private set; }
        public bool IsVisibleWorkstation { get; private set; }
        public bool IsVisibleDisplay { get; private set; }
        public bool IsVisibleIdentity { get; private set; }
        public bool IsVisibleCalibrator { get; private set; }
    }
}
