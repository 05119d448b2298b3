/*
 * Adds an IsMultiSelect flag, false by default, to the WPF TreeView. Nothing in this class reads
 * the flag.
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
	public class TreeView : System.Windows.Controls.TreeView
	{
		/// <summary>
		/// TreeViewの複数選択を有効にするか否かを指定する値
		/// </summary>
		public static System.Windows.DependencyProperty IsMultiSelectProperty = DependencyProperty.Register(nameof(IsMultiSelect), typeof(bool), typeof(TreeView), new PropertyMetadata(false));
		/// <summary>
		/// The attributes only list the property for data binding and under Appearance in a
		/// designer. The wrapper goes straight through GetValue and SetValue.
		/// </summary>
		[Bindable(true), Category("Appearance")]
		public bool IsMultiSelect { get { return (bool)GetValue(IsMultiSelectProperty); } set { SetValue(IsMultiSelectProperty, value); } }
	}
}
