using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace CalBinding
{
    /// <summary>
    /// A light dependency-property system for the core's view models. Values, change callbacks
    /// and one-way bindings work off the UI thread and without WPF; the objects raise
    /// PropertyChanged, so WPF can bind to their CLR wrappers.
    /// </summary>
    public class SimpleDependencyObject : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Called after the value of a property changed.
        /// </summary>
        public delegate void PropertyChangedCallback(SimpleDependencyObject d, DependencyPropertyChangedEventArgs e);

        /// <summary>
        /// Adjusts a value before it is stored.
        /// </summary>
        public delegate object CoerceValueCallback(SimpleDependencyObject d, object baseValue);

        private readonly Dictionary<SimpleDependencyProperty, object> values = new Dictionary<SimpleDependencyProperty, object>();
        private readonly Dictionary<SimpleDependencyProperty, BindingExpression> bindings = new Dictionary<SimpleDependencyProperty, BindingExpression>();

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The stored value, or the property's default when none was set.
        /// </summary>
        public object GetValue(SimpleDependencyProperty property)
        {
            object value;
            return values.TryGetValue(property, out value) ? value : property.DefaultValue;
        }

        /// <summary>
        /// Stores a value (after coercion); on a change, calls the property's callback and raises
        /// PropertyChanged with the property's name.
        /// </summary>
        public void SetValue(SimpleDependencyProperty property, object value)
        {
            if (property.CoerceCallback != null)
            {
                value = property.CoerceCallback(this, value);
            }
            object oldValue = GetValue(property);
            values[property] = value;
            if (!Equals(oldValue, value))
            {
                if (property.ChangedCallback != null)
                {
                    property.ChangedCallback(this, new DependencyPropertyChangedEventArgs(property, oldValue, value));
                }
                OnPropertyChanged(property.Name);
            }
        }

        /// <summary>
        /// Binds a property to a source path; the value follows the source from now on.
        /// </summary>
        public void SetBinding(SimpleDependencyProperty property, Binding binding)
        {
            ClearBinding(property);
            bindings[property] = new BindingExpression(this, property, binding);
        }

        /// <summary>
        /// Stops a property following its binding; the current value stays.
        /// </summary>
        public void ClearBinding(SimpleDependencyProperty property)
        {
            BindingExpression old;
            if (bindings.TryGetValue(property, out old))
            {
                old.Detach();
                bindings.Remove(property);
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Releases every binding, so the sources no longer hold this object.
        /// </summary>
        public virtual void Dispose()
        {
            foreach (var expression in bindings.Values)
            {
                expression.Detach();
            }
            bindings.Clear();
        }

        /// <summary>
        /// Old and new value of a changed property.
        /// </summary>
        public class DependencyPropertyChangedEventArgs : EventArgs
        {
            public DependencyPropertyChangedEventArgs(SimpleDependencyProperty property, object oldValue, object newValue)
            {
                Property = property;
                OldValue = oldValue;
                NewValue = newValue;
            }

            public SimpleDependencyProperty Property { get; private set; }
            public object OldValue { get; private set; }
            public object NewValue { get; private set; }
        }

        /// <summary>
        /// A one-way binding: a dotted property path read from Source.
        /// </summary>
        public class Binding
        {
            public Binding()
            {
            }

            public Binding(string path)
            {
                Path = path;
            }

            public string Path { get; set; }
            public object Source { get; set; }
        }

        public static class BindingOperations
        {
            public static void SetBinding(SimpleDependencyObject target, SimpleDependencyProperty property, Binding binding)
            {
                target.SetBinding(property, binding);
            }
        }

        /// <summary>
        /// Walks a binding's path, listening to PropertyChanged on every object along it, and
        /// writes the value at its end into the target whenever any step changes.
        /// </summary>
        private class BindingExpression
        {
            private readonly SimpleDependencyObject target;
            private readonly SimpleDependencyProperty property;
            private readonly object source;
            private readonly string[] steps;
            private readonly List<INotifyPropertyChanged> listened = new List<INotifyPropertyChanged>();

            public BindingExpression(SimpleDependencyObject target, SimpleDependencyProperty property, Binding binding)
            {
                this.target = target;
                this.property = property;
                source = binding.Source;
                steps = string.IsNullOrEmpty(binding.Path) ? new string[0] : binding.Path.Split('.');
                Update();
            }

            private void Update()
            {
                Detach();
                object current = source;
                bool complete = true;
                foreach (string step in steps)
                {
                    if (current == null)
                    {
                        complete = false;
                        break;
                    }
                    var notifier = current as INotifyPropertyChanged;
                    if (notifier != null)
                    {
                        notifier.PropertyChanged += SourceChanged;
                        listened.Add(notifier);
                    }
                    PropertyDescriptor descriptor = TypeDescriptor.GetProperties(current)[step];
                    current = descriptor == null ? null : descriptor.GetValue(current);
                }
                target.SetValue(property, complete ? current : null);
            }

            private void SourceChanged(object sender, PropertyChangedEventArgs e)
            {
                Update();
            }

            public void Detach()
            {
                foreach (var notifier in listened)
                {
                    notifier.PropertyChanged -= SourceChanged;
                }
                listened.Clear();
            }
        }
    }

    /// <summary>
    /// Identifies a property of a SimpleDependencyObject: its name, type, default value and
    /// callbacks.
    /// </summary>
    public class SimpleDependencyProperty
    {
        private SimpleDependencyProperty()
        {
        }

        public string Name { get; private set; }
        public Type PropertyType { get; private set; }
        public Type OwnerType { get; private set; }
        public object DefaultValue { get; private set; }
        public SimpleDependencyObject.PropertyChangedCallback ChangedCallback { get; private set; }
        public SimpleDependencyObject.CoerceValueCallback CoerceCallback { get; private set; }

        public static SimpleDependencyProperty Register(string name, Type propertyType, Type ownerType,
            SimpleDependencyObject.PropertyChangedCallback changedCallback = null,
            SimpleDependencyObject.CoerceValueCallback coerceCallback = null, object defaultValue = null)
        {
            if (defaultValue == null && propertyType.IsValueType)
            {
                defaultValue = Activator.CreateInstance(propertyType);
            }
            return new SimpleDependencyProperty
            {
                Name = name,
                PropertyType = propertyType,
                OwnerType = ownerType,
                DefaultValue = defaultValue,
                ChangedCallback = changedCallback,
                CoerceCallback = coerceCallback
            };
        }
    }
}
