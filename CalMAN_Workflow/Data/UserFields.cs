using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Xml.Serialization;
using Cal.CalIO;

namespace CalMAN_Workflow
{
    /// <summary>
    /// A value the user names and fills in (an operator, a serial number...), which data fields
    /// show and edit.
    /// </summary>
    public interface IUserFields : INotifyPropertyChanged
    {
        string Name { get; }
        DataFieldTypes ValueType { get; }
        string Value { get; set; }
    }

    /// <summary>
    /// What holds a workflow's user fields.
    /// </summary>
    public interface IUserFieldSource
    {
        UserFieldSource UserFieldSource { get; }
    }

    /// <summary>
    /// The base of the user field kinds, saved with the workflow.
    /// </summary>
    [XmlInclude(typeof(StringUserField)), XmlInclude(typeof(NumericUserField)), XmlInclude(typeof(BoolUserField)), XmlInclude(typeof(MultiValueUserField))]
    public abstract class UserField : IUserFields
    {
        private string value = string.Empty;

        protected UserField()
        {
        }

        protected UserField(string name)
        {
            Name = name;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [XmlAttribute]
        public string Name { get; set; }

        [XmlIgnore]
        public abstract DataFieldTypes ValueType { get; }

        public string Value
        {
            get { return value; }
            set
            {
                if (this.value != value && Accepts(value))
                {
                    this.value = value;
                    PropertyChangedEventHandler handler = PropertyChanged;
                    if (handler != null)
                        handler(this, new PropertyChangedEventArgs("Value"));
                }
            }
        }

        /// <summary>
        /// The value as a data field shows and edits it.
        /// </summary>
        internal virtual IFieldValue FieldValue(DataFieldTypes shownAs)
        {
            return new StringFieldValue(() => Value, v => Value = v, shownAs, this);
        }

        internal abstract IFieldValue FieldValue();

        protected virtual bool Accepts(string newValue)
        {
            return newValue != null;
        }
    }

    /// <summary>A user field of free text.</summary>
    public class StringUserField : UserField
    {
        public StringUserField()
        {
        }

        public StringUserField(string name) : base(name)
        {
        }

        public override DataFieldTypes ValueType
        {
            get { return DataFieldTypes.STRING; }
        }

        internal override IFieldValue FieldValue()
        {
            return FieldValue(DataFieldTypes.Text);
        }
    }

    /// <summary>A user field holding a number; text that is not a number is refused.</summary>
    public class NumericUserField : UserField
    {
        public NumericUserField()
        {
        }

        public NumericUserField(string name) : base(name)
        {
        }

        public override DataFieldTypes ValueType
        {
            get { return DataFieldTypes.NUMERIC; }
        }

        internal override IFieldValue FieldValue()
        {
            return FieldValue(DataFieldTypes.NumericField);
        }

        protected override bool Accepts(string newValue)
        {
            double number;
            return newValue == string.Empty || double.TryParse(newValue, NumberStyles.Float, CultureInfo.CurrentCulture, out number);
        }
    }

    /// <summary>A user field that is true or false.</summary>
    public class BoolUserField : UserField
    {
        public BoolUserField()
        {
        }

        public BoolUserField(string name) : base(name)
        {
        }

        public override DataFieldTypes ValueType
        {
            get { return DataFieldTypes.BOOL; }
        }

        internal override IFieldValue FieldValue()
        {
            return FieldValue(DataFieldTypes.Boolean);
        }

        protected override bool Accepts(string newValue)
        {
            bool flag;
            return newValue == string.Empty || bool.TryParse(newValue, out flag);
        }
    }

    /// <summary>A user field whose value is picked from its ValueOptions.</summary>
    public class MultiValueUserField : UserField
    {
        private readonly ObservableCollection<string> valueOptions = new ObservableCollection<string>();

        public MultiValueUserField()
        {
        }

        public MultiValueUserField(string name) : base(name)
        {
        }

        public override DataFieldTypes ValueType
        {
            get { return DataFieldTypes.LIST; }
        }

        [XmlArrayItem("Option")]
        public ObservableCollection<string> ValueOptions
        {
            get { return valueOptions; }
        }

        internal override IFieldValue FieldValue()
        {
            return new BoundMultiObjFieldValue(valueOptions, typeof(string), () => Value, v => Value = (string)v, this);
        }
    }

    /// <summary>
    /// A workflow's user fields, and the data source that gives data fields their values.
    /// </summary>
    public class UserFieldSource : ICalDataSourceProvider
    {
        private readonly ObservableCollection<IUserFields> userFields = new ObservableCollection<IUserFields>();

        [XmlIgnore]
        public ObservableCollection<IUserFields> UserFields
        {
            get { return userFields; }
        }

        /// <summary>The user fields in their saved form.</summary>
        [XmlElement("UserField")]
        public UserField[] SavedUserFields
        {
            get { return userFields.OfType<UserField>().ToArray(); }
            set
            {
                userFields.Clear();
                foreach (UserField field in value ?? new UserField[0])
                    userFields.Add(field);
            }
        }

        public string[] PropertyNames
        {
            get { return userFields.Select(f => f.Name).ToArray(); }
        }

        /// <summary>The user field called propertyName; an empty text when there is none.</summary>
        public IFieldValue GetPropertyValue(string propertyName)
        {
            UserField field = userFields.OfType<UserField>().FirstOrDefault(f => f.Name == propertyName);
            return field == null ? new StringFieldValue(string.Empty) : field.FieldValue();
        }
    }

    public partial class Workflow : IUserFieldSource
    {
        private UserFieldSource userFieldSource = new UserFieldSource();

        public UserFieldSource UserFieldSource
        {
            get { return userFieldSource; }
            set { userFieldSource = value ?? new UserFieldSource(); }
        }
    }
}
