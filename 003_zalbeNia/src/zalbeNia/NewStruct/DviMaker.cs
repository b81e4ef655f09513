/*
 * Defines DVI, a Drawable that also carries a title height. Its constructor turns off dragging and
 * selecting after the base constructor has run, so those two settings override whatever the base
 * sets.
 */
using jalnoRo.Common;
using OpenCvSharp;
using System.Windows;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using Rectangle = System.Windows.Shapes.Rectangle;

namespace zalbeNia.NewStruct
{
    public class DVI : Drawable
    {
        /// <summary>
        ///  Title的高度
        /// </summary>
        public double TitleHeight { get; set; }

        public DVI() : base()
        {
            this.IsDraggable = false;
            this.IsSelectable = false;
        }
    }
}
