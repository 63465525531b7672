using System;
using System.Collections;
using System.ComponentModel;

namespace Cal.CalIO
{
    /// <summary>
    /// The kind of a value: Text, NumericField, Boolean and SelectionList say how a data field
    /// shows it; STRING, NUMERIC, BOOL and LIST are the kinds of user field.
    /// </summary>
    public enum DataFieldTypes
    {
        Text,
        NumericField,
        Boolean,
        SelectionList,
        STRING,
        NUMERIC,
        BOOL,
        LIST
    }

    /// <summary>
    /// A value a data field shows and, unless ReadOnly, edits.
    /// </summary>
    public interface IFieldValue : INotifyPropertyChanged
    {
        DataFieldTypes ValueType { get; }
        bool ReadOnly { get; }

        /// <summary>How the value is shown: "Monospaced", a template of the user interface, or null.</summary>
        object Formatter { get; }

        string ValueAsString { get; set; }
        bool ValueAsBool { get; set; }
    }

    /// <summary>
    /// A value picked from a list.
    /// </summary>
    public interface IFieldValueFromList : IFieldValue
    {
        IEnumerable ValueItemsSource { get; }
        object ValueObj { get; set; }
        string DisplayMemberPath { get; }
        string ValueMemberPath { get; }

        /// <summary>A binding of the user interface that filters the list, or null.</summary>
        object SourceListFilter { get; }

        Type ListItemType { get; }
    }

    /// <summary>
    /// Something data fields read values from, by name.
    /// </summary>
    public interface ICalDataSourceProvider
    {
        string[] PropertyNames { get; }
        IFieldValue GetPropertyValue(string propertyName);
    }

    /// <summary>
    /// A value read (and, given a setter, written) as text. It follows a source: whenever the
    /// source changes, the value is read again.
    /// </summary>
    public class StringFieldValue : IFieldValue
    {
        private readonly Func<string> read;
        private readonly Action<string> write;

        /// <summary>A fixed, read-only text.</summary>
        public StringFieldValue(string value) : this(() => value, null, DataFieldTypes.Text, null)
        {
        }

        public StringFieldValue(Func<string> read, Action<string> write, DataFieldTypes valueType, INotifyPropertyChanged source)
        {
            this.read = read;
            this.write = write;
            ValueType = valueType;
            if (source != null)
                source.PropertyChanged += (sender, e) => Refresh();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public DataFieldTypes ValueType { get; private set; }

        public bool ReadOnly
        {
            get { return write == null; }
        }

        public object Formatter { get; set; }

        public string ValueAsString
        {
            get { return read(); }
            set
            {
                if (write != null)
                {
                    write(value);
                    Refresh();
                }
            }
        }

        public bool ValueAsBool
        {
            get
            {
                bool value;
                return bool.TryParse(ValueAsString, out value) && value;
            }
            set { ValueAsString = value.ToString(); }
        }

        /// <summary>Tells bindings the value may have changed.</summary>
        public void Refresh()
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs("ValueAsString"));
                handler(this, new PropertyChangedEventArgs("ValueAsBool"));
                handler(this, new PropertyChangedEventArgs("ValueObj"));
            }
        }

        public override string ToString()
        {
            return ValueAsString;
        }
    }

    /// <summary>
    /// A value picked from a list of items: the items and the picked value each live in an
    /// object of their own, read and written through the given accessors.
    /// </summary>
    public class BoundMultiObjFieldValue : StringFieldValue, IFieldValueFromList
    {
        private readonly Func<object> read;
        private readonly Action<object> write;

        public BoundMultiObjFieldValue(IEnumerable items, Type itemType, Func<object> read, Action<object> write, INotifyPropertyChanged source)
            : base(() => Convert.ToString(read()), value => write(value), DataFieldTypes.SelectionList, source)
        {
            ValueItemsSource = items;
            ListItemType = itemType;
            this.read = read;
            this.write = write;
        }

        public IEnumerable ValueItemsSource { get; private set; }

        public Type ListItemType { get; private set; }

        public object ValueObj
        {
            get { return read(); }
            set
            {
                write(value);
                Refresh();
            }
        }

        /// <summary>Empty: the items are shown and picked as they are.</summary>
        public string DisplayMemberPath
        {
            get { return string.Empty; }
        }

        public string ValueMemberPath
        {
            get { return string.Empty; }
        }

        public object SourceListFilter
        {
            get { return null; }
        }
    }
}
