/*
 * Holds an editable copy of a calibrator record's name, contact fields, notes and logo, so a form
 * can change them without touching the record. Save then writes every field back to the wrapped
 * record and asks it to persist. Only the logo raises change notification, so bindings to the text
 * fields see only their own edits.
 */
using CalMAN_Workflow;
using System.ComponentModel;
using System.Security;
using System.Security.Policy;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace CalUI
{
    public class EditableCalibrator : INotifyPropertyChanged
    {
        private System.Drawing.Image _Image;
        public Cal.CalDB.ICalibrator Original { get; private set; }

        public string Name { get; set; }
        public string Email { get; set; }
        public string Notes { get; set; }
        public string Phone { get; set; }

        public EditableCalibrator()
        {
            Name = "";
            Email = "";
            Notes = "";
            Phone = "";
            Original = null;
        }


        /// <summary>
        /// A null identity leaves Original and all text fields null, so a later Save does nothing.
        /// </summary>
        public EditableCalibrator(Cal.CalDB.ICalibrator identity)
        {
            if (identity != null)
            {
                this.Original = identity;
                this.Name = identity.Name;
                this.Phone = identity.Phone;
                this.Email = identity.Email;
                this.Notes = identity.Notes;
                this.Image = identity.Logo;
            }
        }

        public void Save()
        {
            if(Original != null)
            {
                Original.Name = this.Name;
                Original.Email = this.Email;
                Original.Notes = this.Notes;
                Original.Logo = this.Image;
                Original.Phone = this.Phone;
                // All five fields are copied before SaveChanges so the record persists one
                // consistent set; without Original there is nowhere to write and the edits are
                // dropped.
                Original.SaveChanges();
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        public System.Drawing.Image Image
        {
            get { return _Image; }
            // Comparison is by reference, so assigning the same image object again raises no
            // event.
            set
            {
                if (value != this._Image)
                {
                    _Image = value;
                    OnPropertyChanged("Image");
                }
            }

        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

    }
}
