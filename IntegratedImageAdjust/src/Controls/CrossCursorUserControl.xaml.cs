/*
 * Provides a cross-hair cursor whose text, text position, brush, id and black-background flag are
 * dependency properties that can be bound from XAML. Only the black-background flag has a change
 * callback. When the flag becomes true, the callback paints a black background on the text block
 * that matches the current TextShowPosition, out of four corner blocks. Because the painting
 * happens only at that moment, TextShowPosition must already be set before the flag turns true.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using LorviZa.Utilities;

namespace LorviZa.Controls
{
    /// <summary>
    /// Interaction logic for CrossCursorUserControl.xaml
    /// </summary>
    public partial class CrossCursorUserControl : UserControl
    {
        /// <summary>
        /// cursor text property
        /// </summary>
        public static readonly DependencyProperty ShowTextProperty =
            DependencyProperty.Register("ShowText", typeof(string), typeof(CrossCursorUserControl),
                new PropertyMetadata(string.Empty));

        /// <summary>
        /// cursor text
        /// </summary>
        public string ShowText
        {
            get { return (string)GetValue(ShowTextProperty); }
            set { SetValue(ShowTextProperty, value); }
        }


        /// <summary>
        /// set position to show cursor text point
        /// </summary>
        public static readonly DependencyProperty TextShowPositionProperty =
            DependencyProperty.Register("TextShowPosition", typeof(TextShowPosition), typeof(CrossCursorUserControl),
                new PropertyMetadata(TextShowPosition.NunVisible));

        /// <summary>
        /// set position to show cursor ID
        /// </summary>
        public TextShowPosition TextShowPosition
        {
            // The default is NunVisible, which matches none of the four corner checks, so the
            // black-background callback paints nothing while this value is in effect.
            get { return (TextShowPosition)GetValue(TextShowPositionProperty); }
            set { SetValue(TextShowPositionProperty, value); }
        }

        /// <summary>
        /// cursor color property
        /// </summary>
        public static readonly DependencyProperty CursorColorProperty =
            DependencyProperty.Register("CursorColor", typeof(Brush), typeof(CrossCursorUserControl),
                new PropertyMetadata(Brushes.Gold));

        /// <summary>
        /// Cusor Color
        /// </summary>
        public Brush CursorColor
        {
            // The default is the shared Brushes.Gold instance.
            get { return (Brush)GetValue(CursorColorProperty); }
            set { SetValue(CursorColorProperty, value); }
        }

        /// <summary>
        /// Cursor ID property
        /// </summary>
        public static readonly DependencyProperty CursorIdProperty =
            DependencyProperty.Register("CursorId", typeof(int), typeof(CrossCursorUserControl),
                new PropertyMetadata(0));

        /// <summary>
        /// カーソルの id をセット
        /// </summary>
        public int CusorId
        {
            // The CLR wrapper is named CusorId while the registered property name is CursorId.
            // Both names read and write the same CursorIdProperty.
            get { return (int)GetValue(CursorIdProperty); }
            set { SetValue(CursorIdProperty, value); }
        }

        /// <summary>
        /// Cursor ID black background property
        /// </summary>
        public static readonly DependencyProperty CursorIDBlackBKProperty =
            DependencyProperty.Register("CursorIDBlackBK", typeof(bool), typeof(CrossCursorUserControl),
                new PropertyMetadata(false, OnCursorIdBlackBKChange));

        /// <summary>
        /// Cursor ID black background
        /// </summary>
        public bool CursorIDBlackBK
        {
            get { return (bool)GetValue(CursorIDBlackBKProperty); }
            set { SetValue(CursorIDBlackBKProperty, value); }
        }

        /// <summary>
        /// OnCursorIdBlackBKChange
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnCursorIdBlackBKChange(DependencyObject d, DependencyPropertyChangedEventArgs e) 
        {
            // The as-cast yields null when d is not this control type. That case is turned into a
            // logged exception only when the new value is true.
            var ccUc = d as CrossCursorUserControl;
            // Only a change to true has any effect. Setting the flag back to false leaves an
            // existing black background in place, and a later change of TextShowPosition does not
            // move it to the new corner.
            if ((bool)e.NewValue == true)
            {
                try
                {
                    if (ccUc is null)
                    {
                        throw new InvalidOperationException("CrossCursorUserControl.xaml OnCursorIdBlackBKChange ccUc is null");
                    }
                    // The conditions are compared against a single position value, so at most one
                    // of the four text blocks gets a new black brush per call.
                    if (ccUc.TextShowPosition == TextShowPosition.LeftDown)
                    {
                        ccUc.txbLB.Background = new SolidColorBrush(Colors.Black);
                    }
                    if (ccUc.TextShowPosition == TextShowPosition.LeftUp)
                    {
                        ccUc.txbLT.Background = new SolidColorBrush(Colors.Black);
                    }
                    if (ccUc.TextShowPosition == TextShowPosition.RightDown)
                    {
                        ccUc.txbRB.Background = new SolidColorBrush(Colors.Black);
                    }
                    if (ccUc.TextShowPosition == TextShowPosition.RightUp)
                    {
                        ccUc.txbRT.Background = new SolidColorBrush(Colors.Black);
                    }
                }
                catch (InvalidOperationException ex)
                {
                    // The error is logged and not rethrown, so the property change itself still
                    // completes.
                    LogUtils.Error(ex);
                }
            }
        }

        public CrossCursorUserControl()
        {
            InitializeComponent();
        }
    }
}
