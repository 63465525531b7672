/*
 * Backs a levels editor: the user picks a levels family from the configuration manager, sees its
 * set levels as text in one of three notations, edits that text and saves it back as bit masks.
 * Selecting a family fills the name field and renders the family's first mask as rounded
 * percentages, which are then converted to the active notation through StringsToBits. Switching
 * notation converts the text already in the box from the old notation to the new one. Saving
 * parses the text back to percentages, rebuilds 8-bit and 10-bit PC and video masks and asks the
 * configuration manager to write them to disk.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Cal.CalIO;
using System.Collections;

namespace CalUI
{
    public class LevelsEditorVM : INotifyPropertyChanged
    {
        #region Fields 

        /// <summary>
        /// Choice lists offered to the view; the constructor makes the first entry of each the
        /// initial selection.
        /// </summary>
        ViewEditStuct[] _ViewOptions;
        LevelsSaveStuct[] _LevelsSaveOptions;

        Bootstrapper theLoader;
        CalLevelsFamily _CurrentLevelFamily;



        /// <summary>
        /// These struct fields start as default values with a null Name, so the constructor's first
        /// assignment of CurrentViewEditOption counts as a change and runs SwitchContent.
        /// </summary>
        public ViewEditStuct _CurrentViewEditOption;
        public LevelsSaveStuct _CurrentLevelsSaveOption;

        /// <summary>
        /// Holds the text shown in the editor box, in whichever notation CurrentViewEditOption
        /// names; it is exposed as LevelsAsString.
        /// </summary>
        string _LevelsAsBitArray;
        bool _IsDescribedAsPercentage = true;
        string _EditLevelsName = "";

        /// <summary>
        /// Event handler for property changed
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        public LevelsEditorVM(Bootstrapper loader)
        {

            theLoader = loader;

            _ViewOptions = new ViewEditStuct[] { new ViewEditStuct() { Name = "Percentage", Type = ViewEditType.Percentage },  new ViewEditStuct() { Name = "8 Bit Video", Type = ViewEditType._8Bit_Video }, new ViewEditStuct() { Name = "8 Bit PC", Type = ViewEditType._8Bit_PC} };

            // Must be set before any family is selected, because SetLevelsStringFromCurrentFamily
            // reads the view type to decide how to render the levels.
            CurrentViewEditOption = _ViewOptions[0];

            _LevelsSaveOptions = new LevelsSaveStuct[] { new LevelsSaveStuct() { Name = "Video and PC Levels", Type = LevelsSaveType.Both }, new LevelsSaveStuct() { Name = "Video Levels", Type = LevelsSaveType.Video }, new LevelsSaveStuct() { Name = "PC Levels", Type = LevelsSaveType.PC } };

            CurrentLevelsSaveOption = _LevelsSaveOptions[0];

            // With no configured families nothing is selected, and the name and text fields keep
            // their initial values.
            if (theLoader.ConfigManager.SupportedLevelOptions.Count > 0)
            {
                CurrentLevelFamily = theLoader.ConfigManager.SupportedLevelOptions[0];
            }

        }

        #region Public Properties

        public ConfigurationManager ConfigManager
        {
            get { return theLoader.ConfigManager; }
        }

        public bool IsDescribedAsPercentage
        {
            get { return _IsDescribedAsPercentage; }
            set
            {

                if (_IsDescribedAsPercentage != value)
                {
                    _IsDescribedAsPercentage = value;
                    OnPropertyChanged("IsDescribedAsPercentage");
                }

            }
        }

        public CalLevelsFamily CurrentLevelFamily
        {
            get { return _CurrentLevelFamily; }
            set
            {

                // A null assignment, such as a cleared list selection, is refused, but the change
                // event is still raised so a bound control re-reads the family that stays
                // selected.
                if (value != null)
                {
                    if (value != _CurrentLevelFamily)
                    {

                        _CurrentLevelFamily = value;

                        // Runs before the notification, so the name and text are already refreshed
                        // when listeners hear about the new family.
                        SetToCurrentLevelFamily();

                        OnPropertyChanged("CurrentLevelFamily");
                    }
                }
                else
                {
                    OnPropertyChanged("CurrentLevelFamily");
                }
            }
        }

        public ViewEditStuct[] ViewEditOptions
        {
            get { return _ViewOptions; }
        }

        public ViewEditStuct CurrentViewEditOption
        {
            get { return _CurrentViewEditOption; }
            set
            {
                // Contains uses struct value equality, so a value is accepted only if it matches
                // one of the options in both Name and Type; otherwise the notification makes the
                // view re-read the current choice.
                if (ViewEditOptions.Contains<ViewEditStuct>(value))
                {
                    if (_CurrentViewEditOption.Name != value.Name)
                    {

                        // The conversion must run while _CurrentViewEditOption still holds the old
                        // type, because SwitchContent needs to know which notation the current
                        // text is in.
                        SwitchContent(_CurrentViewEditOption.Type, value.Type);
                        _CurrentViewEditOption = value;
                        OnPropertyChanged("CurrentViewEditOption");
                    }
                }
                else
                {
                    OnPropertyChanged("CurrentViewEditOption");
                }
            }
        }

        public LevelsSaveStuct[] LevelsSaveOptions
        {
            get { return _LevelsSaveOptions; }
        }

        public LevelsSaveStuct CurrentLevelsSaveOption
        {
            get { return _CurrentLevelsSaveOption; }
            set
            {
                // Unlike the view option, this setter notifies on every accepted assignment,
                // changed or not; nothing else depends on the save option until SaveLevelsFamily
                // reads it.
                if (LevelsSaveOptions.Contains<LevelsSaveStuct>(value))
                {
                    if (_CurrentLevelsSaveOption.Name != value.Name)
                    {
                        _CurrentLevelsSaveOption = value;
                    }

                    OnPropertyChanged("CurrentLevelsSaveOption");

                }
                else
                {
                    OnPropertyChanged("CurrentLevelsSaveOption");
                }

            }
        }

        public string EditLevelsName
        {
            get { return _EditLevelsName; }
            set
            {
                // Null is ignored without any notification, so the field never holds null.
                if (value != null)
                {
                    if (value != _EditLevelsName)
                    {
                        _EditLevelsName = value;
                        OnPropertyChanged("EditLevelsName");
                    }
                }
            }
        }

        public string LevelsAsString
        {
            get { return _LevelsAsBitArray; }
            set
            {
                if (_LevelsAsBitArray != value)
                {
                    _LevelsAsBitArray = value;
                    OnPropertyChanged("LevelsAsString");
                }
            }
        }

        #endregion

        #region Private Helper Functions

        private void SetToCurrentLevelFamily()
        {

            // Read-only families get a suffix in the name field; SaveLevelsFamily does nothing for
            // them, so the suffix is never written back.
            if (CurrentLevelFamily.Edit)
            {
                EditLevelsName = CurrentLevelFamily.Name;
            }
            else
            { 
                EditLevelsName = CurrentLevelFamily.Name + " (Read Only)";
            }
            

            //We must set the levels string too.
            SetLevelsStringFromCurrentFamily();
        }

        private void SetLevelsStringFromCurrentFamily()
        {
            // Only the family's first CalLevels entry is shown, so the family needs at least one;
            // after a save, that entry is the 8-bit PC mask when PC levels were built, otherwise
            // the 8-bit video mask.
            string PercentageValues = GetPercentages(CurrentLevelFamily.currentLevels[0]);

            

            // The percentage text is the common source; the 8-bit conversions are told it is
            // already in percentage notation, so they skip their own percent step.
            switch (CurrentViewEditOption.Type)
            {
                case ViewEditType.Percentage:
                    LevelsAsString = PercentageValues;
                    break;
                case ViewEditType._8Bit_PC:
                    LevelsAsString = StringsToBits.Get8BitPC_String(PercentageValues, ViewEditType.Percentage);
                    break;
                case ViewEditType._8Bit_Video:
                    LevelsAsString = StringsToBits.Get8BitVideoString(PercentageValues, ViewEditType.Percentage);
                    break;
            }



        }

        /// <summary>
        /// Converts whatever is in the edit box rather than the stored family, so unsaved edits
        /// survive a notation change; text that fails to parse is left as it is by StringsToBits.
        /// </summary>
        private void SwitchContent(ViewEditType oldType, ViewEditType newType)
        {
            //We must Switch the Levels in the Current Edit Window to the New View Type
            switch (newType)
            {
                case ViewEditType.Percentage:
                    LevelsAsString = StringsToBits.GetPercentageString(LevelsAsString, oldType);
                    break;
                case ViewEditType._8Bit_PC:
                    LevelsAsString = StringsToBits.Get8BitPC_String(LevelsAsString, oldType);
                    break;
                case ViewEditType._8Bit_Video:
                    LevelsAsString = StringsToBits.Get8BitVideoString(LevelsAsString, oldType);
                    break;
            }

        }

        /// <summary>
        /// Lists the set bit positions of the mask in ascending order, each converted to a rounded
        /// percentage and joined with a comma and a space; an all-false mask yields an empty
        /// string. A BitDepth of exactly 8 selects the 8-bit mapping, and any other depth selects
        /// the other one.
        /// </summary>
        private string GetPercentages(CalLevels theLevels)
        {

            string strLevels = "";

            System.Collections.BitArray theMask =  theLevels.PatternMask;

            for (int i = 0; i < theMask.Length; i++)
            {
                if (theMask[i])
                {
                    if (strLevels == "")
                    {

                        strLevels = Utility.GetPercentRoundedFromBit(i, theLevels.BitDepth == 8, theLevels.IsVideo).ToString();
                    }
                    else
                    {
                        strLevels = strLevels + ", " + Utility.GetPercentRoundedFromBit(i, theLevels.BitDepth == 8, theLevels.IsVideo).ToString();
                    }
                }
            }

            return strLevels;

        }



        #endregion

        #region Public Helper Functions

        public void AddNewLevelsFamily()
        {

            // Name and Key both start as "Untitled" and the family is editable, so it can be
            // renamed on save.
            CalLevelsFamily newFamily = new CalLevelsFamily() { Name = "Untitled", Edit = true, Key = "Untitled" };

            // One empty 256-position 8-bit video mask gives the family the entry GetPercentages
            // reads, so the editor starts with empty text.
            newFamily.currentLevels = new CalLevels[] { new CalLevels() { BitDepth = 8, IsVideo = true, PatternMask = new System.Collections.BitArray(256, false) } };

            ConfigManager.AddLevelFamily(newFamily);
            // Selecting the new family through the property fills the name and text fields for
            // editing.
            CurrentLevelFamily = newFamily;
        }

        public void SaveLevelsFamily()
        {

            if (CurrentLevelFamily.Edit == true)
            {
                // Name and Key change before the text is parsed, so they stay changed in memory
                // even when parsing fails below and nothing is saved.
                CurrentLevelFamily.Name = EditLevelsName;
                CurrentLevelFamily.Key = EditLevelsName;

                double[] LevelPercentages = new double[0];
                 

                try
                {
                    // The text is brought to percentage notation and parsed. On bad text
                    // GetPercentageString hands back the same text, which then fails to parse
                    // here, and the method returns with no message and no change to the masks.
                    // Empty text parses to no values, so all-false masks get saved.
                    LevelPercentages = StringsToBits.StringToDoubleArray(StringsToBits.GetPercentageString(LevelsAsString, CurrentViewEditOption.Type));
                }
                catch
                {
                    return;
                }

                //First Thing to do is to create bits lists.

                BitArray LevelPC_8Bit = new BitArray(256, false);
                // The masks are sized for 8-bit codes (256 positions) and 10-bit codes (1024
                // positions); each valid percentage sets one position in each mask of its kind.
                BitArray LevelVideo_8Bit = new BitArray(256, false);
                BitArray LevelPC_10Bit = new BitArray(1024, false);
                BitArray LevelVideo_10Bit = new BitArray(1024, false);



                // The flags start from the chosen save option; the loop below can only switch them
                // off.
                bool OkayToMakePCLevels = CurrentLevelsSaveOption.Type == LevelsSaveType.PC || CurrentLevelsSaveOption.Type == LevelsSaveType.Both;
                bool OkayToMakeVideoLevels = CurrentLevelsSaveOption.Type == LevelsSaveType.Video || CurrentLevelsSaveOption.Type == LevelsSaveType.Both;


                // Video accepts 0 to 110 percent and PC accepts 0 to 100, and each kind is judged
                // separately. Each kind shows at most one message, because its flag is cleared on
                // the first bad value. For example, with option Both and values 0, 50, 105, the
                // first two values set bits in all four masks, 105 sets video bits but clears the
                // PC flag, and only the two video masks are saved.
                for (int i = 0; i < LevelPercentages.Length; i++)
                {
                    //Force Okay to Make Video Levels to False Upon receipt of invalid Percentage;
                    if (LevelPercentages[i] < 0 || LevelPercentages[i] > 110)
                    {
                        // When video levels were not requested this flag is already false, so
                        // out-of-range values produce no message for them.
                        if (OkayToMakeVideoLevels)
                        { 
                            OkayToMakeVideoLevels = false;
                             
                            if (LevelPercentages[i] < 0)
                            {
                                MessageBox.Show("Could not create video levels. Values below 0% present");
                            }
                            if (LevelPercentages[i] > 110)
                            {
                                MessageBox.Show("Could not create video levels. Values above 109% present");
                            }

                        }
                    }
                    else
                    {
                        // Bits are still set while the flag is off; those masks are then simply
                        // not used.
                        LevelVideo_8Bit[(Utility.GetBitFromPercent(LevelPercentages[i], true, true))] = true;
                        LevelVideo_10Bit[(Utility.GetBitFromPercent(LevelPercentages[i], false, true))] = true;
                    }


                    if (LevelPercentages[i] < 0 || LevelPercentages[i] > 100)
                    {
                        if (OkayToMakePCLevels)
                        {
                            OkayToMakePCLevels = false;

                            if (LevelPercentages[i] < 0)
                            {
                                MessageBox.Show("Could not create PC levels. Values below 0% present");
                            }
                            if (LevelPercentages[i] > 100)
                            {
                                MessageBox.Show("Could not create PC levels. Values above 100% present");
                            }
                        }
                    }
                    else
                    {

                        LevelPC_8Bit[(Utility.GetBitFromPercent(LevelPercentages[i], true, false))] = true;
                        LevelPC_10Bit[(Utility.GetBitFromPercent(LevelPercentages[i], false, false))] = true;

                    }

                    


                }

                // The order is PC 8-bit, PC 10-bit, video 8-bit, video 10-bit, which decides which
                // mask the editor shows the next time the family is loaded.
                List<CalLevels> calLevelArray = new List<CalLevels>();

                if (OkayToMakePCLevels)
                {
                    calLevelArray.Add(new CalLevels() { BitDepth = 8, IsVideo = false, PatternMask = LevelPC_8Bit });
                    calLevelArray.Add(new CalLevels() { BitDepth = 10, IsVideo = false, PatternMask = LevelPC_10Bit });
                }

                if (OkayToMakeVideoLevels)
                {
                    calLevelArray.Add(new CalLevels() { BitDepth = 8, IsVideo = true, PatternMask = LevelVideo_8Bit });
                    calLevelArray.Add(new CalLevels() { BitDepth = 10, IsVideo = true, PatternMask = LevelVideo_10Bit });
                }


                // Masks whose flag is false are dropped; if both fail the family keeps its
                // previous levels and nothing is written to disk.

                //Only save to Disk if PC or Video have been modified
                if (OkayToMakePCLevels | OkayToMakeVideoLevels)
                {
                    // The whole level list is replaced, so any kind not built in this save is
                    // dropped from the family.
                    CurrentLevelFamily.currentLevels = calLevelArray.ToArray();
                    ConfigManager.SaveLevelsToDisk();
                    MessageBox.Show("Levels Saved");
                }         

            }

        }

        public void RemoveCurrentLevel()
        {
            // When no families remain, CurrentLevelFamily still refers to the removed one, because
            // the setter below is not called.
            ConfigManager.RemoveLevelFamily(CurrentLevelFamily);

            // Selects the first remaining family, if any remains after removal.
            if (ConfigManager.SupportedLevelOptions.Count > 0)
            {
                CurrentLevelFamily = ConfigManager.SupportedLevelOptions[0];
            }
        }

        #endregion



        #region PropertyEvents

        public virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate first means a subscriber removed between the check and the call
            // cannot leave a null to invoke.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }

    /// <summary>
    /// Pairs a display name with the notation it selects; the option setters rely on default struct
    /// equality over both properties.
    /// </summary>
    public struct ViewEditStuct
    {
        public string Name { get; set; }
        public ViewEditType Type { get; set; }
    }

    public struct LevelsSaveStuct
    {
        public string Name { get; set; }
        public LevelsSaveType Type { get; set; }
    }
}
