/*
 * Translates database column names to and from display names. It uses a selected definition and
 * falls back to a default definition when the selected one returns the name unchanged. The
 * definitions are loaded from an XML file, and the chosen definition's name is kept in a
 * preferences object so it is restored on the next construction. Changing SelectedDefinition
 * raises SelectedDefinitionChanged, then PropertyChanged, then writes the name back to
 * preferences.
 */
using Cal.CalDB;
using CalAppPlatform;
using Cal.CalIO;
using CalMAN_Workflow;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace CalUI
{
    /// <summary>
    /// For use when parsing response values from the DB, where at some point those values need to be converted to a specific localized dictionary.
    /// </summary>
    public class DB_Localizer : INotifyPropertyChanged, IDB_Localizer
    {
        ConfigurationManager configManager;
        string filePath;
        DB_Definition defaultDefinition;
        Preferences selectedDB_StorageLoc;

        #region Properties

        public List<DB_Definition> AvailableDefinitions { get; private set; }

        DB_Definition _SelectedDefinition;
        public DB_Definition SelectedDefinition
        {
            get
            {
                return _SelectedDefinition;
            }

            set
            {
                // Ignores null, the current value, and any definition not in AvailableDefinitions,
                // so the list must be assigned before anything is selected.
                if(value != null && (_SelectedDefinition != value) && AvailableDefinitions.Contains(value))
                {
                    _SelectedDefinition = value;
                    OnSelectedDefinitionChanged();
                    OnPropertyChanged("SelectedDefinition");

                    SaveCurrentDefinition();
                }
            }
        }

        #endregion

        #region Session Event Handlers

        public event EventHandler SelectedDefinitionChanged;
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
        #region Constructor

        public DB_Localizer()
        {
            this.AvailableDefinitions = new List<DB_Definition>();
            // The parameterless form has one definition named by the localized "DEFAULT" text and
            // no preferences, so selecting it saves nothing.
            this.AvailableDefinitions.Add(new DB_Definition() { Name = Localizer.LOC("DEFAULT") });
            this.SelectedDefinition = this.AvailableDefinitions[0];
            defaultDefinition = new DB_Definition();
        }

        public DB_Localizer(string path, ConfigurationManager configManager, Preferences selectedDBStorage)
        {
            selectedDB_StorageLoc = selectedDBStorage;

            this.filePath = path;

            this.configManager = configManager;

            XmlSerializer serializer = new XmlSerializer(typeof(DB_Definitions));
            StringReader reader = new StringReader(CalXML_Writer.GetXmlString(path));
            // Deserializes the whole file as DB_Definitions; malformed XML throws out of the
            // constructor.
            DB_Definitions definitions = (DB_Definitions)serializer.Deserialize(reader);

            this.AvailableDefinitions = definitions.Definitions;

            // A file without a default definition gets an empty one, so the fallback lookups
            // always have an object to call.
            if (definitions.DefaultDefinition == null)
            {
                defaultDefinition = new DB_Definition();
            }
            else
            {
                defaultDefinition = definitions.DefaultDefinition;
            }

            // Restores the definition whose name matches the stored preference; selectedDBStorage
            // is dereferenced here, so it must be supplied.
            var def = AvailableDefinitions.FirstOrDefault(def_ => def_.Name == selectedDB_StorageLoc.SelectedDB_Definition);

            if (def != null)
            {
                SelectedDefinition = def;
            }
            else
            {
                // Falls back to the first definition, and that selection also writes its name into
                // preferences; with an empty list SelectedDefinition stays null.
                if (AvailableDefinitions.Count > 0)
                {
                    SelectedDefinition = AvailableDefinitions[0];
                }
            }
        }

        #endregion

        #region Methods - Public

        public string Localize(string columnName)
        {
            return this.Localize(columnName, false);
        }

        public string Localize(string columnName, bool returnEmptyOnUnknown)
        {
            // A result equal to the input counts as "not found". For example, if the selected
            // definition leaves a name unchanged but the default maps it, the default's text is
            // returned; if both leave it unchanged, the input is returned, or an empty string when
            // returnEmptyOnUnknown is set.
            string localizedName = this.SelectedDefinition.Localize(columnName);

            if (localizedName == columnName)
            {
                localizedName = this.defaultDefinition.Localize(columnName);
            }

            //The default to this function should not be do not mess with the word passed to this.
            if (localizedName == columnName)
            {
                if (returnEmptyOnUnknown)
                {
                    localizedName = "";
                }
            }

            return localizedName;
        }

        public string Delocalize(string columnName)
        {
            // Same two-step chain in reverse, but an unknown name always comes back unchanged.
            string delocalizedName = this.SelectedDefinition.Delocalize(columnName);

            if (delocalizedName == columnName)
            {
                delocalizedName = this.defaultDefinition.Delocalize(columnName);
            }

            return delocalizedName;
        }
        #endregion

        void SaveCurrentDefinition()
        {
            // Preferences are absent when the parameterless constructor was used, so only the
            // named instance persists the choice.
            if(selectedDB_StorageLoc != null)
            {
                selectedDB_StorageLoc.SelectedDB_Definition = SelectedDefinition.Name;
            }
        }


        #region Session Event Handler Bases

        /// <summary>
        /// Connects out event handler to the PropertyBindings event handler.
        /// </summary>
        /// <param name="propertyName"></param>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Connects our event handler to the SelectedDefinitionChanged event handler.
        /// </summary>
        private void OnSelectedDefinitionChanged()
        {
            if (SelectedDefinitionChanged != null)
                this.SelectedDefinitionChanged.Invoke(this, new EventArgs());
        }

        #endregion
    }
}
