/*
 * Turns a key event into an action-sequence string, chosen by which of Alt and Ctrl are held, then
 * runs it through AppActions.PerformAction with the application context and its current IO
 * context. Each modifier branch marks the event handled first and resets that in its default case,
 * so unmapped keys keep routing. Only the first matching branch applies: Alt alone, Ctrl alone,
 * Ctrl with Alt, or neither. Shift is not checked at all.
 */
using System;

using CalMAN_Workflow;
using System.Windows;
using System.Windows.Input;

namespace CalUI
{
    public class ShortcutCommands
    {
        /// <summary>
        /// Read for the active element when choosing the A action, and passed into every action
        /// that runs.
        /// </summary>
        protected readonly CalMAN_Workflow.CalAppContext MainAppContext;

        public ShortcutCommands(CalMAN_Workflow.CalAppContext mainAppContext)
        {
            MainAppContext = mainAppContext;
        }

        public void DoKeyboardShortcut(KeyEventArgs e)
        {
            string strActionSeq = string.Empty;
            bool ForceReObtain = false;

            // With Alt held, WPF reports Key.System and puts the real key in SystemKey, so this
            // branch switches on SystemKey. Alt+0 reads level 0, and Alt+F1 to Alt+F10 read 10 to
            // 100 in steps of ten; for example, Alt+F3 reads 30.
            if ((Keyboard.Modifiers & ModifierKeys.Alt) > 0 && (Keyboard.Modifiers & ModifierKeys.Control) == 0)
            {
                e.Handled = true;
                switch (e.SystemKey)
                {
                    case Key.D0:
                        strActionSeq = "METER.READSINGLEGRAYSCALE(0)";
                        break;

                    case Key.F1:
                        strActionSeq = "METER.READSINGLEGRAYSCALE(10)";
                        break;

                    case Key.F2:
                        strActionSeq = "METER.READSINGLEGRAYSCALE(20)";
                        break;

                    case Key.F3:
                        strActionSeq = "METER.READSINGLEGRAYSCALE(30)";
                        break;

                    case Key.F4:
                        strActionSeq = "METER.READSINGLEGRAYSCALE(40)";
                        break;

                    case Key.F5:
                        strActionSeq = "METER.READSINGLEGRAYSCALE(50)";
                        break;

                    case Key.F6:
                        strActionSeq = "METER.READSINGLEGRAYSCALE(60)";
                        break;

                    case Key.F7:
                        strActionSeq = "METER.READSINGLEGRAYSCALE(70)";
                        break;

                    case Key.F8:
                        strActionSeq = "METER.READSINGLEGRAYSCALE(80)";
                        break;

                    case Key.F9:
                        strActionSeq = "METER.READSINGLEGRAYSCALE(90)";
                        break;

                    case Key.F10:
                        strActionSeq = "METER.READSINGLEGRAYSCALE(100)";
                        break;

                    // Alt with the arrows steps the source back or forward; Up takes one reading
                    // and Down starts continuous reading.
                    case Key.Left:
                        strActionSeq = "SOURCE.PREVIOUS()";
                        break;

                    case Key.Right:
                        strActionSeq = "SOURCE.NEXT()";
                        break;

                    case Key.Up:
                        strActionSeq = "METER.READSINGLE()";
                        break;

                    case Key.Down:
                        strActionSeq = "METER.READCONTINUOUS()";
                        break;

                    case Key.D:
                        strActionSeq = "WORKFLOW.TOGGLE_DESIGN_MODE";
                        break;

                    case Key.G:
                        strActionSeq = "WORKFLOW.TOGGLE_SHOW_GRID";
                        break;

                    default:
                        e.Handled = false;
                        break;
                }
            }
            else if ((Keyboard.Modifiers & ModifierKeys.Control) > 0 && (Keyboard.Modifiers & ModifierKeys.Alt) == 0)
            {
                e.Handled = true;
                switch (e.Key)
                {
                    case Key.S:
                        strActionSeq = "WORKFLOW.SAVE_DATA";
                        break;

                    case Key.W:
                        strActionSeq = "WORKFLOW.SAVE_WORKFLOW";
                        break;

                    default:
                        e.Handled = false;
                        break;
                }
            }
            else if ((Keyboard.Modifiers & ModifierKeys.Control) > 0 && (Keyboard.Modifiers & ModifierKeys.Alt) > 0)
            {
                e.Handled = true;
                if (e.Key == Key.E)
                    {
                        Exception e2;
                        try
                        {
                            throw new Exception("Inner Exception 2");
                        }
                        catch (Exception ex2)
                        {
                            e2 = ex2;
                        }

                        Exception e1;
                        try
                        {
                            throw new Exception("Inner Exception 1", e2);
                        }
                        catch (Exception ex1)
                        {
                            e1 = ex1;
                        }

                        throw (new Exception("Ctrl-Alt-E Generates this exception", e1));
                }
                e.Handled = false;
            }
            else
            {
                // Neither Ctrl nor Alt is held: function keys and single letters drive the meter
                // and the workflow.
                e.Handled = true;

                switch (e.Key)
                {
                    case Key.F4:
                        strActionSeq = "METER.BLACKREAD";
                        break;

                    case Key.F5:
                        strActionSeq = "METER.READSINGLE()";
                        break;

                    case Key.F6:
                        strActionSeq = "METER.READCONTINUOUS()";
                        break;

                    case Key.F7:
                        strActionSeq = "METER.READSINGLEGRAYSCALE(30)";
                        break;

                    case Key.F8:
                        strActionSeq = "METER.READSINGLEGRAYSCALE(80)";
                        break;

                    case Key.F9:
                        strActionSeq = "METER.STOP";
                        break;

                    case Key.F10:
                        strActionSeq = "METER.READALL";
                        break;

                    // F10 without Alt also arrives as Key.System with F10 in SystemKey, so it is
                    // matched here as well; other system keys leave the sequence empty.
                    case Key.System:
                        if (e.SystemKey == Key.F10)
                        {
                            strActionSeq = "METER.READALL";
                        }
                        break;

                    // Escape is the only key that sets ForceReObtain.
                    case Key.Escape:
                        strActionSeq = "METER.STOP";
                        ForceReObtain = true;
                        break;

                    // S and F10, X and F9, Space and F5, and C and F6 each map to the same action.
                    case Key.S:
                        strActionSeq = "METER.READALL";
                        break;

                    case Key.X:
                        strActionSeq = "METER.STOP";
                        break;

                    case Key.Space:
                        strActionSeq = "METER.READSINGLE()";
                        break;

                    case Key.C:
                        strActionSeq = "METER.READCONTINUOUS()";
                        break;

                    // With the Saturation Sweeps element active, A sets all gamut saturation; any
                    // other active element gets auto calibration of the current element; with none
                    // active, nothing runs.
                    case Key.A:
                        if (MainAppContext.ActiveElement != null)
                        {
                            if (MainAppContext.ActiveElement.ElementName == "Saturation Sweeps")
                            {
                                strActionSeq = "DISPLAYACTION.SETALLGAMUT_SAT()";
                            }
                            else
                            {
                                strActionSeq = "DISPLAYACTION.AUTO_CAL_CURRENT()";
                            }
                        }
                        break;

                    // H and L repeat F8 and F7, giving readings at 80 and 30.
                    case Key.H:
                        strActionSeq = "METER.READSINGLEGRAYSCALE(80)";
                        break;

                    case Key.L:
                        strActionSeq = "METER.READSINGLEGRAYSCALE(30)";
                        break;

                    // Unmodified arrows move through the workflow, unlike Alt with the arrows,
                    // which moves the source.
                    case Key.Right:
                        strActionSeq = "WORKFLOW.NEXT()";
                        break;

                    case Key.Left:
                        strActionSeq = "WORKFLOW.PREVIOUS()";
                        break;

                    default:
                        e.Handled = false;
                        break;
                }
            }

            // Keys whose case leaves the string empty, such as A with no active element, run
            // nothing yet stay marked handled.
            if (!String.IsNullOrEmpty(strActionSeq))
            {
                if (ForceReObtain)
                {
                    AppActions.PerformAction(strActionSeq, MainAppContext, MainAppContext.CurrentIOContext);
                }
                else
                {
                    AppActions.PerformAction(strActionSeq, MainAppContext, MainAppContext.CurrentIOContext);
                }
            }
        }
    }
}
