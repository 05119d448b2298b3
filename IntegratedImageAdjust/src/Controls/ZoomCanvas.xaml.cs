/*
 * Holds pan and zoom state for a Canvas: a matrix transform, scale, drag and move flags,
 * positions, a selected element and a zoom factor. The shown members store this state but do not
 * react to input. Reset restores the zoom factor and clears every child's transform.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;

namespace LorviZa.Controls
{
	public class ZoomCanvas : Canvas
	{
		private MatrixTransform _mTransform = new MatrixTransform();
		public MatrixTransform MTransform { get => _mTransform; set { _mTransform = value; } }

		private Point _initialMousePosition;
		public Point InitialMousePosition { get => _initialMousePosition; set => _initialMousePosition = value; }

		private double _scale = 0.0;
		public double Scale { get => _scale; }

		private bool _dragging = false;
		public bool Dragging { get => _dragging; set => _dragging = value; }

		private UIElement _selectedElement = new UIElement();
		public UIElement SelectedElement { get => _selectedElement; set => _selectedElement = value; }

		private Vector _draggingDelta = new Vector();
		public Vector DraggingDelta {  get => _draggingDelta; set => _draggingDelta = value; }

		private System.Windows.Media.Color _backgroundColor = System.Windows.Media.Colors.Black;
		/// <summary>
		/// Each set replaces Background with a new brush. The field starts as Black, but Background
		/// is not changed until this setter runs.
		/// </summary>
		public System.Windows.Media.Color BackgroundColor {  get => _backgroundColor; set { _backgroundColor = value; Background = new SolidColorBrush(_backgroundColor); } }

        /* ズーム感度の変更は以下変数を変更してZoomFactorで実施　*/
        public float ZoomFactor { get => _zoomFactor; set => _zoomFactor = value; }
        private float _zoomFactor = 1.1f;

        private bool _moving = false;
		public bool Moving {  get => _moving;set => _moving = value; }

		private Point _prePos;
		public Point PrePos { get => _prePos; set { _prePos = value; } }

        /// <summary>
        /// キャンバスの初期化処理
        /// </summary> 
		public ZoomCanvas()
		{
            // A new MatrixTransform is the identity, so _scale starts as 1.0.
            _scale = _mTransform.Value.M11;
		}

        /// <summary>
        /// リセット処理
        /// </summary>
		public void Reset()
		{
            // Any ZoomFactor value set earlier is lost. _mTransform and _scale are not reset.
            _zoomFactor = 1.1f;

            foreach (UIElement child in Children)
            {
                child.RenderTransform = Transform.Identity;
			}
        }
	}
}
