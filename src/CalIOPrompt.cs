/*
 * Implements IUserInteraction by showing WPF message boxes to callers that use Windows Forms
 * types. Forms buttons and icons are mapped to WPF ones before a box is shown, and the WPF result
 * is mapped back to a Forms DialogResult through resultPairs. When the static MainWindow is set,
 * it owns every box, and GetUserResponse also marshals onto that window's dispatcher.
 * ShowUserMessage always goes through the application dispatcher, while ShowEX and ShowTemp run on
 * the calling thread.
 */
using System;
using System.Collections.Generic;
using CalAppPlatform;

namespace CalUI
{
    public class CalIOPrompt : IUserInteraction
    {
        /// <summary>
        /// Optional owner for every box shown here; when it is null, the boxes are unowned.
        /// </summary>
        public static System.Windows.Window MainWindow
        {
            get; set;
        }

        /// <summary>
        /// Covers each value that WPF MessageBox.Show can return, so the lookup below throws only
        /// for values outside that enum.
        /// </summary>
        static Dictionary<System.Windows.MessageBoxResult, System.Windows.Forms.DialogResult> resultPairs = new Dictionary<System.Windows.MessageBoxResult, System.Windows.Forms.DialogResult>
        {
            {System.Windows.MessageBoxResult.Cancel,  System.Windows.Forms.DialogResult.Cancel},
            {System.Windows.MessageBoxResult.No,  System.Windows.Forms.DialogResult.No},
            {System.Windows.MessageBoxResult.None,  System.Windows.Forms.DialogResult.None},
            {System.Windows.MessageBoxResult.OK,  System.Windows.Forms.DialogResult.OK},
            {System.Windows.MessageBoxResult.Yes,  System.Windows.Forms.DialogResult.Yes},
        };

        public CalIOPrompt()
        {

        }

        public void ShowUserMessage(string message, string caption = "", System.Windows.Forms.MessageBoxIcon boxIcon = System.Windows.Forms.MessageBoxIcon.Information)
        {
            // Invoke is synchronous: the caller waits until the user closes the box, which is
            // shown on the application's UI thread.
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                       {
                           System.Windows.MessageBoxImage wpfIcon = GetMessageBoxImage(boxIcon);

                           if (CalIOPrompt.MainWindow != null)
                           {
                               System.Windows.MessageBox.Show(CalIOPrompt.MainWindow, message, caption, System.Windows.MessageBoxButton.OK, wpfIcon);
                           }
                           else
                           {
                               System.Windows.MessageBox.Show(message, caption, System.Windows.MessageBoxButton.OK, wpfIcon);
                           }
                       }));

        }

        public System.Windows.Forms.DialogResult GetUserResponse(string message, string caption = "", System.Windows.Forms.MessageBoxButtons buttonOptions = System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon boxIcon = System.Windows.Forms.MessageBoxIcon.Information)
        {
            System.Windows.MessageBoxImage wpfIcon = GetMessageBoxImage(boxIcon);
            // The mapping runs before anything is shown, so an unsupported option such as
            // RetryCancel throws without a box appearing.
            System.Windows.MessageBoxButton newButtonOptions = CalIOPrompt.GetWFP_ButtonFrom_FormsButton(buttonOptions);

            System.Windows.MessageBoxResult wpfResult = System.Windows.MessageBoxResult.OK;

            if (CalIOPrompt.MainWindow != null)
            {
                // Blocks until the box on MainWindow's thread closes; the lambda writes wpfResult,
                // which is read after Invoke returns.
                CalIOPrompt.MainWindow.Dispatcher.Invoke(() => //works where threads ever needed
                {
                    wpfResult = System.Windows.MessageBox.Show(CalIOPrompt.MainWindow, message, caption, newButtonOptions, wpfIcon);
                });
            }
            else
            {
                // Without MainWindow, the box is shown on whichever thread called this method.
                wpfResult = System.Windows.MessageBox.Show(message, caption, newButtonOptions, wpfIcon);
            }

            return GetDialog_FromMessageBoxResponse(wpfResult);

        }

        /// <summary>
        /// Like GetUserResponse, but it takes WPF types directly and shows the box on the calling
        /// thread without marshalling.
        /// </summary>
        public static System.Windows.Forms.DialogResult ShowEX(String message, String header, System.Windows.MessageBoxButton buttonOptions, System.Windows.MessageBoxImage image)
        {
            System.Windows.MessageBoxResult result = System.Windows.MessageBoxResult.None;

            if (MainWindow != null)
            {
                result = System.Windows.MessageBox.Show(MainWindow, message, header, buttonOptions, image);
            }
            else
            {
                result = System.Windows.MessageBox.Show(message, header, buttonOptions, image);
            }

            return GetDialog_FromMessageBoxResponse(result);

        }

        /// <summary>
        /// Same as ShowEX, except that the user's choice is discarded.
        /// </summary>
        public static void ShowTemp(String message, String header, System.Windows.MessageBoxButton buttonOptions, System.Windows.MessageBoxImage image)
        {
            //If this is a standalone dialog use the main window
            if (MainWindow != null)
            {
                System.Windows.MessageBox.Show(MainWindow ,message, header, buttonOptions, image);
            }
            else
            {
                System.Windows.MessageBox.Show(message, header, buttonOptions, image);
            }
        }

        public static System.Windows.MessageBoxButton GetWFP_ButtonFrom_FormsButton(System.Windows.Forms.MessageBoxButtons buttons)
        {
            switch (buttons)
            {
                case System.Windows.Forms.MessageBoxButtons.AbortRetryIgnore:
                    // Abort, Retry and Ignore are offered as OK and Cancel, so the answer comes
                    // back as DialogResult.OK or Cancel, never as Abort, Retry or Ignore.
                    return System.Windows.MessageBoxButton.OKCancel; //adds ok button to change retry
                case System.Windows.Forms.MessageBoxButtons.OK:
                    return System.Windows.MessageBoxButton.OK;
                case System.Windows.Forms.MessageBoxButtons.OKCancel:
                    return System.Windows.MessageBoxButton.OKCancel;
                case System.Windows.Forms.MessageBoxButtons.YesNo:
                    return System.Windows.MessageBoxButton.YesNo;
                case System.Windows.Forms.MessageBoxButtons.YesNoCancel:
                    return System.Windows.MessageBoxButton.YesNoCancel;
                // RetryCancel and any other value end up here.
                default:
                    throw new ArgumentOutOfRangeException("Message Box Buttons does not support type " + buttons.ToString());
            }

        }

        public static System.Windows.Forms.DialogResult GetDialog_FromMessageBoxResponse(System.Windows.MessageBoxResult result)
        {
            if (resultPairs.ContainsKey(result))
            {
                return resultPairs[result];
            }
            else
            {
                throw new ArgumentOutOfRangeException("Cannont find match for MessageBoxResult " + result.ToString());
            }
        }

        public static System.Windows.MessageBoxImage GetMessageBoxImage(System.Windows.Forms.MessageBoxIcon icon)
        {
            // Matches on the enum name because Forms defines aliases that share one value: Hand,
            // Stop and Error; Exclamation and Warning; Asterisk and Information. ToString gives
            // only one name per value, so every name is listed, and each group maps to a single
            // WPF image.
            switch (icon.ToString())
            {
                case"None":
                    return System.Windows.MessageBoxImage.None;
                case"Hand":
                    return System.Windows.MessageBoxImage.Hand;
                case"Question":
                    return System.Windows.MessageBoxImage.Question;
                case"Exclamation":
                    return System.Windows.MessageBoxImage.Exclamation;
                case"Asterisk":
                    return System.Windows.MessageBoxImage.Asterisk;
                case "Stop":
                    return System.Windows.MessageBoxImage.Hand;
                case "Error":
                    return System.Windows.MessageBoxImage.Hand;
                case "Warning":
                    return System.Windows.MessageBoxImage.Exclamation;
                case "Information":
                    return System.Windows.MessageBoxImage.Asterisk;
                default:
                    // An undefined value formats as digits, for example "5", and gives None.
                    return System.Windows.MessageBoxImage.None;
            }
        }
    }
}
