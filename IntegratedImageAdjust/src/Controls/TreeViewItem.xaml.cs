/*
 * Adds an IsMultiSelected flag, false by default, to each WPF TreeViewItem. Nothing in this class
 * reads or changes the flag.
 */
using System.ComponentModel;
using static System.Windows.DragDrop;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Ink;
using System.Windows;

namespace LorviZa.Controls
{
	/// <summary>
	/// TreeViewItemの選択切替を可能にした拡張クラス
	/// </summary>
	public class TreeViewItem : System.Windows.Controls.TreeViewItem
	{
		/// <summary>
		/// TreeViewItemが複数選択されているか否かを指定する値
		/// </summary>
		public static System.Windows.DependencyProperty IsMultiSelectedProperty = DependencyProperty.Register(nameof(IsMultiSelected), typeof(bool), typeof(TreeViewItem), new PropertyMetadata(false));
		/// <summary>
		/// The attributes mark the property bindable and group it under Appearance. The wrapper
		/// goes straight through GetValue and SetValue.
		/// </summary>
		[Bindable(true), Category("Appearance")]
		public bool IsMultiSelected { get { return (bool)GetValue(IsMultiSelectedProperty); } set { SetValue(IsMultiSelectedProperty, value); } }
	}
}
