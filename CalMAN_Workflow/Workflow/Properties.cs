using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Serialization;
using CalAppPlatform;
using CalBinding;

namespace CalMAN_Workflow
{
    /// <summary>
    /// The base of every property view model of the property panel. Elements list theirs in
    /// PropertyList; the panel shows the editor whose ViewModelType is a view model's type. A
    /// property persisted with its element needs a parameterless constructor and public
    /// read/write members (the workflow file is XML-serialized).
    /// </summary>
    public partial class PropertiesControlVM : SimpleDependencyObject
    {
        /// <summary>
        /// Stores value in field and raises PropertyChanged when it differs.
        /// </summary>
        protected bool Set<T>(ref T field, T value, string propertyName)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }
    }

    /// <summary>
    /// The title of an element.
    /// </summary>
    public class TitleProperty : PropertiesControlVM
    {
        private string title;
        private string titleID;

        public TitleProperty()
        {
        }

        public TitleProperty(string title)
        {
            this.title = title;
        }

        public string Title
        {
            get { return title; }
            set
            {
                if (title != value)
                {
                    title = value;
                    OnPropertyChanged("Title");
                }
            }
        }

        /// <summary>
        /// A language-table key for the title; setting one makes the title its text.
        /// </summary>
        public string TitleID
        {
            get { return titleID; }
            set
            {
                if (Set(ref titleID, value, "TitleID") && !string.IsNullOrEmpty(value))
                {
                    Title = Localizer.LOC(value);
                }
            }
        }
    }

    /// <summary>
    /// A child window's place on its layout: position, size, stacking order and lock.
    /// </summary>
    public class BaseChildWindowProperties : PropertiesControlVM
    {
        public static readonly SimpleDependencyProperty IsLockedProperty = SimpleDependencyProperty.Register("IsLocked", typeof(bool), typeof(BaseChildWindowProperties));
        public static readonly SimpleDependencyProperty LeftProperty = SimpleDependencyProperty.Register("Left", typeof(double), typeof(BaseChildWindowProperties));
        public static readonly SimpleDependencyProperty TopProperty = SimpleDependencyProperty.Register("Top", typeof(double), typeof(BaseChildWindowProperties));
        public static readonly SimpleDependencyProperty ChildWidthProperty = SimpleDependencyProperty.Register("ChildWidth", typeof(double), typeof(BaseChildWindowProperties), null, null, 300.0);
        public static readonly SimpleDependencyProperty ChildHeightProperty = SimpleDependencyProperty.Register("ChildHeight", typeof(double), typeof(BaseChildWindowProperties), null, null, 200.0);
        public static readonly SimpleDependencyProperty ChildZIndexProperty = SimpleDependencyProperty.Register("ChildZIndex", typeof(int), typeof(BaseChildWindowProperties));
        public static readonly SimpleDependencyProperty ChildZIndexTriggerShiftProperty = SimpleDependencyProperty.Register("ChildZIndexTriggerShift", typeof(int), typeof(BaseChildWindowProperties));

        /// <summary>
        /// A locked window can't be moved, resized or maximized.
        /// </summary>
        public bool IsLocked
        {
            get { return (bool)GetValue(IsLockedProperty); }
            set { SetValue(IsLockedProperty, value); }
        }

        public double Left
        {
            get { return (double)GetValue(LeftProperty); }
            set { SetValue(LeftProperty, value); }
        }

        public double Top
        {
            get { return (double)GetValue(TopProperty); }
            set { SetValue(TopProperty, value); }
        }

        public double ChildWidth
        {
            get { return (double)GetValue(ChildWidthProperty); }
            set { SetValue(ChildWidthProperty, value); }
        }

        public double ChildHeight
        {
            get { return (double)GetValue(ChildHeightProperty); }
            set { SetValue(ChildHeightProperty, value); }
        }

        public int ChildZIndex
        {
            get { return (int)GetValue(ChildZIndexProperty); }
            set { SetValue(ChildZIndexProperty, value); }
        }

        /// <summary>
        /// Set to a non-zero value to send the window behind the others on its layout; the
        /// window then sets it back to 0.
        /// </summary>
        [XmlIgnore]
        public int ChildZIndexTriggerShift
        {
            get { return (int)GetValue(ChildZIndexTriggerShiftProperty); }
            set { SetValue(ChildZIndexTriggerShiftProperty, value); }
        }
    }

    /// <summary>
    /// An option shown as a check box.
    /// </summary>
    public class CheckBoxProperty : PropertiesControlVM
    {
        public static readonly SimpleDependencyProperty IsRequestedProperty = SimpleDependencyProperty.Register("IsRequested", typeof(bool), typeof(CheckBoxProperty),
            (d, e) => ((CheckBoxProperty)d).OnPropertyChanged("EffectiveCheck"));

        public CheckBoxProperty()
        {
        }

        public CheckBoxProperty(CheckBoxTypes checkBoxType)
        {
            CheckBoxType = checkBoxType;
        }

        /// <summary>
        /// The context that design-mode check boxes pass the user's request to: the one holding
        /// the current workflow.
        /// </summary>
        public static CalAppContext WorkflowContext { get; set; }

        public CheckBoxTypes CheckBoxType { get; set; }

        /// <summary>
        /// Whether the option is asked for.
        /// </summary>
        public bool IsRequested
        {
            get { return (bool)GetValue(IsRequestedProperty); }
            set { SetValue(IsRequestedProperty, value); }
        }

        /// <summary>
        /// Whether the option is in effect, for those that only read it.
        /// </summary>
        public bool EffectiveCheck
        {
            get { return IsRequested; }
        }
    }

    /// <summary>
    /// A group of option check boxes.
    /// </summary>
    public class CheckBoxPropertyContainer : PropertiesControlVM
    {
        private readonly ObservableCollection<CheckBoxProperty> checkBoxes;

        public CheckBoxPropertyContainer(params CheckBoxProperty[] checkBoxes)
        {
            this.checkBoxes = new ObservableCollection<CheckBoxProperty>(checkBoxes);
        }

        public ObservableCollection<CheckBoxProperty> CheckBoxes
        {
            get { return checkBoxes; }
        }
    }

    /// <summary>
    /// The design lock of a workflow. A locked workflow stays out of design mode unless
    /// OptionsDesignLock holds "Dev" (licensing adds it for a developer licence) or the user
    /// gives its password.
    /// </summary>
    public class LockPositionProperty : PropertiesControlVM
    {
        private readonly ObservableCollection<string> optionsDesignLock = new ObservableCollection<string>();
        private bool isLocked;

        public bool IsLocked
        {
            get { return isLocked; }
            set
            {
                if (isLocked != value)
                {
                    isLocked = value;
                    OnPropertyChanged("IsLocked");
                }
            }
        }

        /// <summary>
        /// The password that opens the locked design (none: an empty entry does).
        /// </summary>
        public string Password { get; set; }

        [XmlIgnore]
        public ObservableCollection<string> OptionsDesignLock
        {
            get { return optionsDesignLock; }
        }

        /// <summary>
        /// Whether design mode may be entered.
        /// </summary>
        internal bool AllowsDesign
        {
            get { return !IsLocked || optionsDesignLock.Contains("Dev"); }
        }

        /// <summary>
        /// Whether password (null when the user gave none) opens the lock.
        /// </summary>
        internal bool Opens(string password)
        {
            return password != null && password == (Password ?? string.Empty);
        }
    }
}
