/*
 * A dialog that edits the user fields of the Workflow in its data context. Add creates a field of
 * the type chosen in NewFieldType under the typed key. Delete removes the field bound to the
 * clicked row, and list fields open a nested option editor. Add and Delete do nothing unless the
 * data context is a Workflow. ShowDialog returns the WPF result converted to a Windows Forms
 * DialogResult.
 */
using CalBinding;
using CalMAN_Workflow;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace CalUI
{
    /// <summary>
    /// Interaction logic for UserFieldEditor.xaml
    /// </summary>
    public partial class UserFieldEditor : Window, IUserFieldEditor
    {
        public UserFieldEditor()
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
            // New fields default to the string type until the user picks another.
            NewFieldType.SelectedValue = Cal.CalIO.DataFieldTypes.STRING;
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            // Each row's button carries its field as DataContext, which identifies the field to
            // remove.
            IUserFields userField = (sender as Button).DataContext as IUserFields;
            Workflow workflow = DataContext as Workflow;
            if (userField != null && workflow != null)
            {
                workflow.UserFieldSource.UserFields.Remove(userField);
            }
        }
        
        private void Add_Click(object sender, RoutedEventArgs e)
        {
            // A blank or whitespace-only key is ignored.
            if (!String.IsNullOrWhiteSpace(NewUserFieldKey.Text))
            {
                Workflow workflow = DataContext as Workflow;
                // A key already in PropertyNames is rejected without a message, and the typed text
                // is kept. For example, adding "Operator" a second time leaves one field.
                if (workflow != null && !workflow.UserFieldSource.PropertyNames.Contains(NewUserFieldKey.Text))
                {
                    IUserFields newField;
                    switch ((Cal.CalIO.DataFieldTypes)NewFieldType.SelectedValue)
                    {
                        case Cal.CalIO.DataFieldTypes.NUMERIC:
                            newField = new NumericUserField(NewUserFieldKey.Text);
                            break;
                        case Cal.CalIO.DataFieldTypes.STRING:
                            newField = new StringUserField(NewUserFieldKey.Text);
                            break;
                        case Cal.CalIO.DataFieldTypes.BOOL:
                            newField = new BoolUserField(NewUserFieldKey.Text);
                            break;
                        case Cal.CalIO.DataFieldTypes.LIST:
                            newField = new MultiValueUserField(NewUserFieldKey.Text);
                            break;
                        // Any type without a case of its own gets a string field.
                        default:
                            newField = new StringUserField(NewUserFieldKey.Text);
                            break;
                    }
                    workflow.UserFieldSource.UserFields.Add(newField);
                    // The key box is cleared only after a field was actually added.
                    NewUserFieldKey.Text = "";
                }
            }
        }

        private void EditValueOptions(object sender, RoutedEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            if (element != null)
            {
                IUserFields userField = element.DataContext as IUserFields;
                // Only LIST fields have options, so other types ignore this action.
                if (userField != null && userField.ValueType == Cal.CalIO.DataFieldTypes.LIST)
                {
                    MultiValueUserFieldEditor optionEditor = new MultiValueUserFieldEditor();
                    optionEditor.DataContext = userField;
                    optionEditor.Owner = this;
                    optionEditor.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Redeclares Window.DataContext with the IUserFieldSource type. The getter returns null
        /// when the underlying context is not an IUserFieldSource.
        /// </summary>
        public IUserFieldSource DataContext
        {
            get
            {
                return base.DataContext as IUserFieldSource;
            }
            set
            {
                base.DataContext = value;
            }
        }

        /// <summary>
        /// Hides Window.ShowDialog so callers get a Windows Forms DialogResult instead of a
        /// nullable bool.
        /// </summary>
        public System.Windows.Forms.DialogResult ShowDialog()
        {
            return Util.Convert_WPF_ShowDiaglog(base.ShowDialog());
        }
    }
}
