/*
 * Border that clips its single child to a rounded area sized from the border's own bounds. Each
 * render recomputes the clip from CornerRadius, BorderThickness and RenderSize and assigns it to
 * the child. The Child setter saves the incoming child's local Clip so it can be restored when
 * that child is later replaced.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;


namespace CalUI
{
    /// <summary>
    /// A border container that tries to clip its child properly.
    /// </summary>
    public class ClippingBorder : Border
    {

        private PartiallyRoundedRectangle _clipRect = new PartiallyRoundedRectangle();

        protected override void OnRender(DrawingContext dc)
        {
            // Runs before base rendering so the child's clip matches the current size on every
            // pass.
            OnApplyChildClip();

            base.OnRender(dc);
        }

        public override UIElement Child
        {
            get
            {
                return base.Child;
            }
            set
            {
                if (this.Child != value)
                {
                    if (this.Child != null)
                    {
                        // Restore the child's previous Clip value
                        this.Child.SetValue(UIElement.ClipProperty, _oldClip);
                    }

                    if (value != null)
                    {
                        // Save the child's Clip value
                        _oldClip = value.ReadLocalValue(UIElement.ClipProperty);
                    }
                    else
                    {
                        //To force a full DP re-evaluation on Child != null in OnRender
                        _oldClip = null;
                    }

                    base.Child = value;
                }
            }
        }

        private Object _oldClip = null;

        protected virtual void OnApplyChildClip()
        {
            UIElement child = this.Child;

            if (child != null)
            {
                // Both radii come from the top-left corner less half the left border, floored at
                // zero and truncated to an integer: CornerRadius 10 with left thickness 3 gives
                // 8.5, so 8.
                _clipRect.RadiusY = _clipRect.RadiusX = (int)Math.Max(0.0, this.CornerRadius.TopLeft - this.BorderThickness.Left * 0.5);
                Rect rect = new Rect(this.RenderSize);
                // Subtracts both borders from each dimension: a 100 by 50 border with thickness 2
                // on every side yields a 96 by 46 clip.
                rect.Height = rect.Height - (this.BorderThickness.Top + this.BorderThickness.Bottom);
                rect.Width = rect.Width - (this.BorderThickness.Left + this.BorderThickness.Right);

                _clipRect.Height = rect.Height;
                _clipRect.Width = rect.Width;

                child.Clip = _clipRect.Clip;
            }

        }
    }
}
