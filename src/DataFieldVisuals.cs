/*
 * Builds the WPF control that shows or edits a DataFieldWindow's current field value, chosen by
 * value type, read-only state and scaling mode. GetInnerContent dispatches to private builders,
 * which bind text, checked state or selection to FieldChooserProp's value or CurrentDataField.
 * Selection lists and booleans also force Stretch scaling and disable the scaling option, which
 * changes what the scaling panel later wraps around the control. Single-line text blocks over a
 * writable value open an edit prompt on double-click, and drop-downs may have their items filtered
 * by licence permissions.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Cal.CalIO;
using CalMAN_Workflow;
using CalAppPlatform;
using System.Windows.Media;
using System.Windows.Input;

namespace CalUI
{
    public partial class DataFieldVisuals
    {
        /// <summary>
        /// a factory class to create the inner controls of data field windows
        /// </summary>
        public static class DataFieldInnerContentsFacotry
        {
            /// <summary>
            /// Throws ArgumentNullException when the window or its CurrentDataField is null. For
            /// value types other than the four handled ones it returns null. As a side effect it
            /// may overwrite ScalingProp.SelectedScaling, and it always sets ScalingProp.IsEnabled
            /// at the end.
            /// </summary>
            public static FrameworkElement GetInnerContent(DataFieldWindow targetWindow)
            {
                FrameworkElement innerContent = null;
                //internal flag which indicates if it is neccessary to change scaling
                //specific properties of datafieldwindow. The  fsift must be performed
                //since default value for Scaling is "Scale to Fit" but this does not make
                //sense for e.g. checkbox objects
                bool isEnabled = true;
                #region error checking

                if (targetWindow == null)
                {
                    throw new ArgumentNullException("targetWindow");
                }
                if (targetWindow.CurrentDataField == null)
                {
                    throw new ArgumentNullException("targetWindow.CurrentDataField");
                }
                #endregion

                // Read-only here means any of three things: the field is ReadOnly, the window is
                // in a report, or the window's read-only check is effective. A read-only field of
                // any of these types except Boolean gets a TextBlock whatever the scaling.
                switch (targetWindow.CurrentDataField.ValueType)
                {
                    #region DataFieldTypes.SelectionList
                    case DataFieldTypes.SelectionList:

                        //set default scaling behaviour
                        targetWindow.ScalingProp.SelectedScaling = ScalingTypes.Stretch;
                        // Selection lists always render at Stretch, so the scaling choice is
                        // locked for them through IsEnabled at the end.
                        isEnabled = false;
                        //if field value readonly create a textblock
                        if (targetWindow.CurrentDataField.ReadOnly ||
                            targetWindow.IsInReport ||
                            targetWindow.ReadOnlyCheckBoxProp.EffectiveCheck)
                        {
                            innerContent = BuildTextBlock(targetWindow);
                        }
                        //otherwise create a dropdown box
                        else
                        {
                            innerContent = BuildDropDown(targetWindow);
                        }

                        break;
                    #endregion
                    #region DataFieldTypes.NumericField
                    case DataFieldTypes.NumericField:

                        //if field value readonly create a textblock
                        if (targetWindow.CurrentDataField.ReadOnly ||
                            targetWindow.IsInReport ||
                            targetWindow.ReadOnlyCheckBoxProp.EffectiveCheck)
                        {
                            innerContent = BuildTextBlock(targetWindow);
                        }
                        //else if stretch scaling is selected build numeric textbox
                        else if (targetWindow.ScalingProp.SelectedScaling == ScalingTypes.Stretch)
                        {
                            innerContent = BuildNumericTextBox(targetWindow);
                        }
                        //else build a textblock
                        else
                        {
                            // Modes other than Stretch show the number rather than edit it in
                            // place. A single-line block still attaches the double-click prompt
                            // when the value is writable.
                            innerContent = BuildTextBlock(targetWindow);
                        }
                        break;

                    #endregion
                    #region DataFieldTypes.Boolean
                    case DataFieldTypes.Boolean:
                        // Checkboxes are forced to Stretch like selection lists. The box is
                        // disabled either by the window's read-only check here or by the value's
                        // own ReadOnly flag inside BuildCheckBox.
                        targetWindow.ScalingProp.SelectedScaling = ScalingTypes.Stretch;
                        isEnabled = false;
                        innerContent = BuildCheckBox(targetWindow);
                        if (targetWindow.ReadOnlyCheckBoxProp.EffectiveCheck)
                        {
                            (innerContent as CheckBox).IsEnabled = false;
                        }
                        break;
                    #endregion
                    #region DataFieldTypes.Text
                    case DataFieldTypes.Text:
                        //if the value is readonly create a textbo
                        if (targetWindow.CurrentDataField.ReadOnly ||
                            targetWindow.IsInReport ||
                            targetWindow.ReadOnlyCheckBoxProp.EffectiveCheck)
                        {
                            innerContent = BuildTextBlock(targetWindow);
                        }
                        //else if scaling is set to Stretch 
                        else if (targetWindow.ScalingProp.SelectedScaling == ScalingTypes.Stretch)
                        {
                            innerContent = BuildTextBox(targetWindow);
                        }
                        else if (targetWindow.ScalingProp.SelectedScaling == ScalingTypes.MultiLineStretch)
                        {
                            innerContent = BuildMultiTextBox(targetWindow);
                        }
                        else
                        {
                            // Scaling and MultiLine modes land here. BuildTextBlock then returns a
                            // single-line block, which wraps only for MultiLine.
                            innerContent = BuildTextBlock(targetWindow);
                        }



                        break;
                    #endregion
                    // Other value types produce no control, and null is passed back to the caller.
                    default:
                        break;
                }
                // This is true unless a case above forced Stretch. Only text fields, numeric
                // fields and unhandled types keep a user-selectable scaling mode.
                targetWindow.ScalingProp.IsEnabled = isEnabled;
                return innerContent;
            }

            /// <summary>
            /// Builds a ComboBox whose selection is two-way bound to CurrentDataField.ValueObj,
            /// with items, display path and value path taken from the field. If the field does not
            /// implement IFieldValueFromList, it throws ArgumentNullException.
            /// </summary>
            private static FrameworkElement BuildDropDown(DataFieldWindow targetWindow)
            {
                IFieldValueFromList myInterface = targetWindow.CurrentDataField as IFieldValueFromList;
                if (myInterface == null)
                {
                    throw new ArgumentNullException("fieldValue", "Cannot build dropdown when the ActiveGrayscaleLUT value does not support IFieldValueFromList");
                }
                ComboBox inner = new ComboBox();
                // The keyed style attaches ComboBoxOptionSelected, which runs the field's actions.
                inner.Style = (Style)Application.Current.FindResource("ComboBoxOptionStyle");
                // This plain items binding is the fallback. A later SetBinding on ItemsSource
                // replaces it when a filter applies, since a property holds only one binding at a
                // time.
                inner.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(@"CurrentDataField.ValueItemsSource") { Source = targetWindow });
                inner.SetBinding(Selector.SelectedValueProperty, new Binding("CurrentDataField.ValueObj") { Source = targetWindow, Mode = BindingMode.TwoWay });
                // Without a DisplayMemberPath the items are shown through the
                // EnumToTextBlockTemplate resource. A Formatter that is a DataTemplate replaces
                // this template further down.
                if (string.IsNullOrWhiteSpace(myInterface.DisplayMemberPath))
                {
                    inner.ItemTemplate = (DataTemplate)Application.Current.FindResource("EnumToTextBlockTemplate");
                }
                else
                {
                    inner.SetBinding(ItemsControl.DisplayMemberPathProperty, new Binding("CurrentDataField.DisplayMemberPath") { Source = targetWindow });
                }

                inner.SetBinding(Selector.SelectedValuePathProperty, new Binding("CurrentDataField.ValueMemberPath") { Source = targetWindow });

                if (targetWindow.CurrentDataField is IFieldValueFromList)
                {
                    IFieldValueFromList fromListValue = targetWindow.CurrentDataField as IFieldValueFromList;
                    // A filter supplied by the field takes precedence and must be a MultiBinding.
                    // Only when it is absent is a licence-based filter looked up from the list's
                    // item type.
                    if (fromListValue.SourceListFilter != null)
                    {
                        inner.SetBinding(ItemsControl.ItemsSourceProperty, (MultiBinding)fromListValue.SourceListFilter);
                    }
                    else
                    {
                        //is targetField is targeting a licensed ValueList
                        MultiBinding licenceBased = GetLicensedFilter(fromListValue.ListItemType,
                            new Binding(@"CurrentDataField.ValueItemsSource") { Source = targetWindow },
                            targetWindow.CurrentPermissions);
                        // Null means the item type has no licence filter, so the unfiltered
                        // ValueItemsSource binding stays in place.
                        if (licenceBased != null)
                        {
                            inner.SetBinding(ItemsControl.ItemsSourceProperty, licenceBased);
                        }
                    }

                    // Formatter values that are not a DataTemplate, such as the "Monospaced"
                    // string the text blocks check for, are ignored here.
                    if (((IFieldValue)fromListValue).Formatter != null)
                    {
                        DataTemplate formatTemplate = ((IFieldValue)fromListValue).Formatter as DataTemplate;
                        if (formatTemplate != null)
                        {
                            inner.ItemTemplate = formatTemplate;
                        }
                    }
                }
                return inner;
            }

            /// <summary>
            /// Only MultiLineStretch gets the font-scaled multi-line block. Every other mode,
            /// Stretch included, gets the single-line block.
            /// </summary>
            private static FrameworkElement BuildTextBlock(DataFieldWindow targetWindow)
            {
                if (targetWindow.ScalingProp.SelectedScaling == ScalingTypes.MultiLineStretch)
                {
                    return BuildMultiLineTextBlock(targetWindow);
                }
                else
                {
                    return BuildSingleLineTextBlock(targetWindow);
                }
            }

            private static FrameworkElement BuildSingleLineTextBlock(DataFieldWindow targetWindow)
            {
                IFieldValueFromList myASInterface = targetWindow.CurrentDataField as IFieldValueFromList;
                TextBlock myBinding = new TextBlock();
                bool useEnumConverter = false;
                // List-backed fields with no DisplayMemberPath show their value through
                // EnumToStringConverter. Other fields show ValueAsString with
                // DataFieldFormatString applied.
                if (myASInterface != null && string.IsNullOrWhiteSpace(myASInterface.DisplayMemberPath))
                {
                    useEnumConverter = true;
                }
                myBinding.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                myBinding.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                if (targetWindow.ScalingProp.SelectedScaling == ScalingTypes.MultiLine)
                {
                    myBinding.TextWrapping = TextWrapping.Wrap;
                }
                // A Formatter equal to "Monospaced" switches the block to bold Courier New. The
                // null checks leave other fields on the default font.
                if (targetWindow.CurrentDataField != null &&
                    targetWindow.CurrentDataField.Formatter != null &&
                    targetWindow.CurrentDataField.Formatter.Equals("Monospaced"))
                {
                    myBinding.FontFamily = new System.Windows.Media.FontFamily("Courier New");
                    myBinding.FontWeight = System.Windows.FontWeights.Bold;
                }
                Binding textBinding = new Binding("FieldChooserProp.MyDataSource.PropertyValue.ValueAsString")
                {
                    Source = targetWindow,
                    StringFormat = targetWindow.FieldChooserProp.DataFieldFormatString,
                    Converter = useEnumConverter ? new EnumToStringConverter() : null,

                };
                // The double-click handler is attached only when the value is writable at build
                // time, and vb_MouseDown checks ReadOnly again at click time. The handler finds
                // the window through the DataContext inherited from the hosting control, since
                // this block sets none itself.
                if (!targetWindow.FieldChooserProp.MyDataSource.PropertyValue.ReadOnly)
                {
                    myBinding.MouseDown += new MouseButtonEventHandler(vb_MouseDown);
                }
                myBinding.SetBinding(TextBlock.TextProperty, textBinding);
                // This replaces the Left alignment set above, so the block ends up stretched. Text
                // position is then governed by the bound TextAlignment.
                myBinding.HorizontalAlignment = HorizontalAlignment.Stretch;
                // TextAlignmentProp's TextAlignment passes through TextAlignmentConverter, so
                // alignment changes on the window update the block while it is shown.
                myBinding.SetBinding(TextBlock.TextAlignmentProperty, new Binding("TextAlignment") { Source = targetWindow.TextAlignmentProp, Converter = new TextAlignmentConverter() });
                return myBinding;
            }

            private static FrameworkElement BuildMultiLineTextBlock(DataFieldWindow targetWindow)
            {
                //binding the Multilineheigtlike (which defines the grid row spanning of the control within the datafield window
                //and the height of the control within the datawindow to compute relative height of the row
                //THIS is a percentage of the Datafield grid
                TextBlock result = new TextBlock();

                // The 26.5 is only an initial local value; the binding below replaces it with
                // ScalingProp.MultiLineHeightLike. line1's denominator follows
                // BaseProps.ChildHeight, and line2 takes line1's Result as its denominator.
                BoundDivisionObject line1 = new BoundDivisionObject() { Numerator = 26.5 };
                System.Windows.Data.BindingOperations.SetBinding(line1, BoundDivisionObject.NumeratorProperty, new Binding("MultiLineHeightLike") { Source = targetWindow.ScalingProp });
                System.Windows.Data.BindingOperations.SetBinding(line1, BoundDivisionObject.DenominatorProperty, new Binding("ChildHeight") { Source = targetWindow.BaseProps });
                BoundDivisionObject line2 = new BoundDivisionObject() { Numerator = 14.65 };
                System.Windows.Data.BindingOperations.SetBinding(line2, BoundDivisionObject.DenominatorProperty, new Binding("Result") { Source = line1 });
                BoundDivisionObject line3 = new BoundDivisionObject();
                System.Windows.Data.BindingOperations.SetBinding(line3, BoundDivisionObject.NumeratorProperty, new Binding("MultiLineHeightLike") { Source = targetWindow.ScalingProp });
                // line3 pairs MultiLineHeightLike with this fixed denominator, and its Result
                // becomes the font size. The text size therefore tracks the multi-line height
                // setting, not the block's measured height.
                line3.Denominator = 1.3043478727340698;
                // NaN is WPF's Auto width, so the block sizes to its stretched slot.
                result.Width = Double.NaN;

                // The height follows BaseProps.ChildHeight rather than the text, and the same
                // value feeds line1's denominator.
                result.SetBinding(TextBlock.HeightProperty, new Binding("ChildHeight") { Source = targetWindow.BaseProps });
                //binding the height of the control to the grid size within the datawindow to compute its relative starting position within the panel      
                result.SetBinding(TextBlock.FontSizeProperty, new Binding("Result") { Source = line3 });

                result.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                result.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                result.TextWrapping = TextWrapping.Wrap;
                result.DataContext = targetWindow;

                // Tag keeps the three division objects referenced by the block, so the chain lives
                // as long as the control.
                result.Tag = new BoundDivisionObject[] { line1, line2, line3 };




                if (targetWindow.CurrentDataField != null &&
                     targetWindow.CurrentDataField.Formatter != null &&
                     targetWindow.CurrentDataField.Formatter.Equals("Monospaced"))
                {
                    result.FontFamily = new System.Windows.Media.FontFamily("Courier New");
                    result.FontWeight = System.Windows.FontWeights.Bold;
                }

                // Unlike the single-line block, this one gets no StringFormat, enum converter or
                // double-click editor.
                Binding myTextBinder = new Binding("FieldChooserProp.MyDataSource.PropertyValue.ValueAsString")
                {
                    Source = targetWindow,
                };
                result.SetBinding(TextBlock.TextProperty, myTextBinder);
                result.HorizontalAlignment = HorizontalAlignment.Stretch;
                result.SetBinding(TextBlock.TextAlignmentProperty, new Binding("TextAlignment") { Source = targetWindow.TextAlignmentProp, Converter = new TextAlignmentConverter() });
                return result;
            }

            private static FrameworkElement BuildMultiTextBox(DataFieldWindow targetWindow)
            {
                TextBox inner = new TextBox();
                //binding the Multilineheigtlike (which defines the grid row spanning of the control within the datafield window
                //and the height of the control within the datawindow to compute relative height of the row
                //THIS is a percentage of the Datafield grid
                BoundDivisionObject line1 = new BoundDivisionObject() { Numerator = 26.5 };
                // Unlike in BuildMultiLineTextBlock, line1's numerator stays at the fixed 26.5 and
                // line2 uses 20. Only line3, which drives the font size, depends on
                // MultiLineHeightLike.
                System.Windows.Data.BindingOperations.SetBinding(line1, BoundDivisionObject.DenominatorProperty, new Binding("ChildHeight") { Source = targetWindow.BaseProps });
                BoundDivisionObject line2 = new BoundDivisionObject() { Numerator = 20 };
                System.Windows.Data.BindingOperations.SetBinding(line2, BoundDivisionObject.DenominatorProperty, new Binding("Result") { Source = line1 });
                BoundDivisionObject line3 = new BoundDivisionObject();
                System.Windows.Data.BindingOperations.SetBinding(line3, BoundDivisionObject.NumeratorProperty, new Binding("MultiLineHeightLike") { Source = targetWindow.ScalingProp });
                // This is the same fixed divisor as in the text block, so a text box and a text
                // block with equal MultiLineHeightLike get the same font size.
                line3.Denominator = 1.3043478727340698;

                inner.Width = Double.NaN;

                inner.Tag = new BoundDivisionObject[] { line1, line2, line3 };

                // TextBlock.HeightProperty is the shared FrameworkElement Height property, so this
                // binding sets the TextBox height to ChildHeight.
                inner.SetBinding(TextBlock.HeightProperty, new Binding("ChildHeight") { Source = targetWindow.BaseProps });
                //binding the height of the control to the grid size within the datawindow to compute its relative starting position within the panel            
                inner.SetBinding(Control.FontSizeProperty, new Binding("Result") { Source = line3 });




                inner.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                inner.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                // Enter inserts line breaks, while Tab is left to move keyboard focus to the next
                // tab stop.
                inner.AcceptsReturn = true;
                inner.AcceptsTab = false;

                inner.TextWrapping = TextWrapping.Wrap;
                inner.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
                // Report output gets no vertical scroll bar. Interactive windows show one only
                // when the wrapped text overflows.
                if (targetWindow.IsInReport)
                {
                    inner.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
                }
                else
                {
                    inner.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                }
                inner.DataContext = targetWindow;
                // TextBox.Text bindings are two-way and by default write the edited text to
                // ValueAsString when the box loses focus.
                Binding myTextBinder = new Binding("FieldChooserProp.MyDataSource.PropertyValue.ValueAsString")
                {
                    Source = targetWindow
                };
                inner.SetBinding(TextBox.TextProperty, myTextBinder);

                return inner;
            }

            private static FrameworkElement BuildTextBox(DataFieldWindow targetWindow)
            {
                // This is the single-line editor for Text fields at Stretch scaling. It uses the
                // default two-way, lost-focus update of TextBox.Text.
                TextBox inner = new TextBox()
                {
                    Width = Double.NaN,
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                    VerticalAlignment = System.Windows.VerticalAlignment.Top,
                    DataContext = targetWindow
                };
                Binding myTextBinder = new Binding("FieldChooserProp.MyDataSource.PropertyValue.ValueAsString")
                {
                    Source = targetWindow
                };
                inner.SetBinding(TextBox.TextProperty, myTextBinder);

                return inner;
            }

            private static FrameworkElement BuildNumericTextBox(DataFieldWindow targetWindow)
            {
                NumericTextBox inner = new NumericTextBox()
                {
                    Width = Double.NaN,
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                    VerticalAlignment = System.Windows.VerticalAlignment.Top,
                    DataContext = targetWindow,

                };
                // LostFocus writes the value once when editing ends rather than on each keystroke.
                Binding myTextBinder = new Binding("FieldChooserProp.MyDataSource.PropertyValue.ValueAsString")
                {
                    Source = targetWindow,
                    UpdateSourceTrigger = UpdateSourceTrigger.LostFocus
                };
                inner.SetBinding(TextBox.TextProperty, myTextBinder);
                return inner;
            }

            /// <summary>
            /// helper function to create checkbox UI visual for Boolean IFields
            /// </summary>
            /// <param name="targetWindow"></param>
            /// <returns></returns>
            private static FrameworkElement BuildCheckBox(DataFieldWindow targetWindow)
            {
                CheckBox TrueFalse = new CheckBox();
                TrueFalse.SetBinding(ToggleButton.IsCheckedProperty, new Binding("FieldChooserProp.MyDataSource.PropertyValue.ValueAsBool") { Source = targetWindow });
                // The enabled state is read once here and not bound. A later change to the value's
                // ReadOnly flag takes effect only after a rebuild.
                TrueFalse.IsEnabled = !targetWindow.FieldChooserProp.MyDataSource.PropertyValue.ReadOnly; 
                return TrueFalse;
            }

            /// <summary>
            /// Runs on every mouse press on a writable single-line text block, but acts only on the
            /// second press of a double click.
            /// </summary>
            private static void vb_MouseDown(object sender, MouseButtonEventArgs e)
            {
                if (e.ClickCount == 2)
                {
                    FrameworkElement myControl = sender as FrameworkElement;
                    if (myControl != null)
                    {
                        DataFieldWindow targetWindow = myControl.DataContext as DataFieldWindow;
                        if (targetWindow != null)
                        {
                            IFieldValue myProp = targetWindow.FieldChooserProp.MyDataSource.PropertyValue;
                            if (!myProp.ReadOnly)
                            {

                                PromptDialog prompt = new PromptDialog(
                                    Localizer.LOC("ENTER_NEW_VALUE"),
                                    Localizer.LOC("ENTER_NEW_VALUE"));

                                // The prompt starts with the current text, and with MultiLine
                                // scaling it switches to multi-line entry.
                                prompt.TextBox1.Text = myProp.ValueAsString;
                                if (targetWindow.ScalingProp.SelectedScaling == ScalingTypes.MultiLine)
                                {
                                    prompt.SetMultiLineMode();
                                }
                                prompt.ShowDialog();
                                // Only an explicit true result writes the text back; cancelling or
                                // closing leaves the value untouched. The text is assigned through
                                // ValueAsString, so the field value does any parsing.
                                if (prompt.DialogResult.HasValue)
                                {
                                    if (prompt.DialogResult.Value)
                                    {
                                        myProp.ValueAsString = prompt.TextBox1.Text;

                                    }
                                }

                            }
                        }
                    }
                }
            }

            /// <summary>
            /// For GammaFormulas and CalGamut list types, returns a MultiBinding that feeds the
            /// list items plus licence data into a licence converter. For every other type it
            /// returns null.
            /// </summary>
            private static MultiBinding GetLicensedFilter(Type listType, Binding itemsSource, LicensePermissions licensingData)
            {
                if (listType == typeof(GammaFormulas))
                {

                    MultiBinding gammaBinder = new MultiBinding()
                    {
                        Converter = new LicenseGammaConverter()
                    };
                    gammaBinder.Bindings.Add(itemsSource);
                    // Gammas is bound rather than captured, so the converter runs again if
                    // licensingData reports a change to it.
                    gammaBinder.Bindings.Add(new Binding("Gammas") { Source = licensingData });

                    gammaBinder.NotifyOnSourceUpdated = true;
                    return gammaBinder;

                }

                if (listType == typeof(CalGamut))
                {

                    MultiBinding gammaBinder = new MultiBinding()
                    {
                        Converter = new LicenseGamutConverter()
                    };
                    gammaBinder.Bindings.Add(itemsSource);
                    gammaBinder.Bindings.Add(new Binding("Gamuts") { Source = licensingData });
                    // Gamut filtering also passes the Features.UserGamuts licence flag to the
                    // converter as a third input.
                    gammaBinder.Bindings.Add(new Binding("Features.UserGamuts") { Source = licensingData });

                    gammaBinder.NotifyOnSourceUpdated = true;
                    return gammaBinder;

                }

                return null;
            }


        }
    }
}
