/*
 * Handles mouse input on the anchor-point thumbs, the Bezier handle thumbs and the polygon border
 * in the black-level editor, and keeps each polygon's shape in step with that input. Each polygon
 * stores one anchor per entry of PointCollection and two control points per anchor in
 * ContrlPointCollection: entry 2*i is the outgoing control point of anchor i and entry 2*i-1 is
 * its incoming one, except that anchor 0's incoming control point is the last entry. Drag handlers
 * clamp each move to the grid area and shift the matching entries. They then copy both collections
 * into m_currentBezierBorder and refresh both shapes, so the border always mirrors the polygon.
 * Point insertion and Bezier disabling push undo records through UndoUtils.
 */
using System;
using System.Linq;
using LorviZa.Controls;
using LorviZa.Models;
using LorviZa.Utilities;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Messager;

namespace LorviZa.Views.Pages.FMP
{
	/// <summary>
	/// FmpBlackLevelPanel.xaml の相互作用ロジック
	/// </summary>
	public partial class FmpBlackLevelPanel : BasePage
	{
		/// <summary>
		/// Drags one of the two Bezier handles of the anchor whose Key equals m_BezierPoint1.Tag,
		/// so the handles are taken to belong to that anchor. The anchor's position among anchors
		/// with the same Tag is its index inside the polygon's collections.
		/// </summary>
		private void BezierThumb_DragDelta( object sender, DragDeltaEventArgs e )
		{
			var thumb = sender as Thumb;

			m_currentAnchorPoint = m_anchorPoints.Where( p => p.Key == m_BezierPoint1.Tag ).FirstOrDefault();
			if ( m_currentAnchorPoint != null )
			{
				m_currentpolygon = m_uiDictionary[m_currentAnchorPoint.Tag] as CubicBezierPolygon;
			}

			// If either lookup fails, the error is logged and the drag is ignored instead of
			// throwing out of the event.
			try
			{
				if ( m_currentpolygon == null )
				{
					DebugInfo.GetLocation();
					throw new InvalidOperationException( DebugInfo.FormatMessage( "m_currentpolygon is null" ) );
				}
				if ( m_currentAnchorPoint == null )
				{
					DebugInfo.GetLocation();
					throw new InvalidOperationException( DebugInfo.FormatMessage( "m_currentAnchorPoint is null" ) );
				}
			}
			catch ( InvalidOperationException ex )
			{
				LogUtils.Error( ex );
				return;
			}

			int index = m_anchorPoints.Where( p => p.Tag == m_currentAnchorPoint.Tag ).ToList().IndexOf( m_currentAnchorPoint );

			// The drag deltas are cut to whole pixels before clamping, unlike the anchor drag
			// below, which keeps fractional deltas.
			int changeX = (int)e.HorizontalChange;
			int changeY = (int)e.VerticalChange;

			double changeXdouble = changeX;
			double changeYdouble = changeY;

			// The allowed range is the grid centred inside the canvas. With a canvas width of 1000
			// and a grid width of 600, X may range over 200..800. A handle at 790 dragged by +30
			// gets modifyX = 10 and stops at 800.
			double modifyX = changeXdouble;
			if ( m_BezierPoint1.Thumb == thumb )
			{
				if ( m_BezierPoint1.X + modifyX > ( gridContainer.Width + _canvas.Width ) / 2 )
				{
					modifyX = ( gridContainer.Width + _canvas.Width ) / 2 - m_BezierPoint1.X;
				}
				if ( m_BezierPoint1.X + modifyX < ( _canvas.Width - gridContainer.Width ) / 2 )
				{
					modifyX = ( _canvas.Width - gridContainer.Width ) / 2 - m_BezierPoint1.X;
				}

				if ( m_BezierPoint1.Y + changeYdouble > ( gridContainer.Height + _canvas.Height ) / 2 )
				{
					changeYdouble = ( gridContainer.Height + _canvas.Height ) / 2 - m_BezierPoint1.Y;
				}
				if ( m_BezierPoint1.Y + changeYdouble < ( _canvas.Height - gridContainer.Height ) / 2 )
				{
					changeYdouble = ( _canvas.Height - gridContainer.Height ) / 2 - m_BezierPoint1.Y;
				}

				m_BezierPoint1.X += modifyX;
				m_BezierPoint1.Y += changeYdouble;
				m_BezierPoint1.Move();
				m_BezierLine1.X1 = m_BezierPoint1.X;
				m_BezierLine1.Y1 = m_BezierPoint1.Y;
				// Points are value types, so the entry is replaced with a new Point rather than
				// edited in place.
				m_currentpolygon.ContrlPointCollection[2 * index] = new Point( m_currentpolygon.ContrlPointCollection[2 * index].X + modifyX, m_currentpolygon.ContrlPointCollection[2 * index].Y + changeYdouble );
				m_currentpolygon.Refresh( true );
			}
			else
			{
				if ( m_BezierPoint2.X + modifyX > ( gridContainer.Width + _canvas.Width ) / 2 )
				{
					modifyX = ( gridContainer.Width + _canvas.Width ) / 2 - m_BezierPoint2.X;
				}
				if ( m_BezierPoint2.X + modifyX < ( _canvas.Width - gridContainer.Width ) / 2 )
				{
					modifyX = ( _canvas.Width - gridContainer.Width ) / 2 - m_BezierPoint2.X;
				}

				if ( m_BezierPoint2.Y + changeYdouble > ( gridContainer.Height + _canvas.Height ) / 2 )
				{
					changeYdouble = ( gridContainer.Height + _canvas.Height ) / 2 - m_BezierPoint2.Y;
				}
				if ( m_BezierPoint2.Y + changeYdouble < ( _canvas.Height - gridContainer.Height ) / 2 )
				{
					changeYdouble = ( _canvas.Height - gridContainer.Height ) / 2 - m_BezierPoint2.Y;
				}

				m_BezierPoint2.X += modifyX;
				m_BezierPoint2.Y += changeYdouble;
				m_BezierPoint2.Move();
				m_BezierLine2.X1 = m_BezierPoint2.X;
				m_BezierLine2.Y1 = m_BezierPoint2.Y;
				// Handle 2 drives the incoming control point. For anchor 0 that is the last entry
				// of the collection. For any other anchor it is 2*index-1.
				if ( index == 0 )
				{
					m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1] = new Point( m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1].X + modifyX, m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1].Y + changeYdouble );
				}
				else
				{
					m_currentpolygon.ContrlPointCollection[2 * index - 1] = new Point( m_currentpolygon.ContrlPointCollection[2 * index - 1].X + modifyX, m_currentpolygon.ContrlPointCollection[2 * index - 1].Y + changeYdouble );
				}

				m_currentpolygon.Refresh( true );
			}

			// The border shares the polygon's collections and is redrawn after every change so
			// both outlines match.
			m_currentBezierBorder.PointCollection = m_currentpolygon.PointCollection;
			m_currentBezierBorder.ContrlPointCollection = m_currentpolygon.ContrlPointCollection;
			m_currentBezierBorder.Refresh( true );
		}

		/// <summary>
		/// Turns a curved anchor back into a corner by moving both of its control points onto the
		/// anchor point itself. It relies on m_currentAnchorPoint having been set earlier, for
		/// example by the right-click handler that opens this menu.
		/// </summary>
		private void Thumb_DisableBezier_Click( object sender, RoutedEventArgs e )
		{
			m_currentAnchorPoint.IsEnableBezier = false;
			m_currentpolygon = (CubicBezierPolygon)m_uiDictionary[m_currentAnchorPoint.Tag];

			// Two indexes are kept: the position in the shared m_anchorPoints list and the
			// position within this polygon. The undo record needs both to restore the control
			// points.
			int indexInAnchorPoints = m_anchorPoints.IndexOf( m_currentAnchorPoint );
			int indexInCurrentPolygon = m_anchorPoints.Where( p => p.Tag == m_currentAnchorPoint.Tag ).ToList().IndexOf( m_currentAnchorPoint );
			Point point = m_currentpolygon.PointCollection[indexInCurrentPolygon];
			// The old control points are saved before being overwritten so that undo can put the
			// curve back.
			Point restoreRightControlPoint = m_currentpolygon.ContrlPointCollection[2 * indexInCurrentPolygon];
			m_currentpolygon.ContrlPointCollection[2 * indexInCurrentPolygon] = point;
			Point restoreLeftControlPoint;
			if ( indexInCurrentPolygon == 0 )
			{
				restoreLeftControlPoint = m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1];
				m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1] = point;
			}
			else
			{
				restoreLeftControlPoint = m_currentpolygon.ContrlPointCollection[2 * indexInCurrentPolygon - 1];
				m_currentpolygon.ContrlPointCollection[2 * indexInCurrentPolygon - 1] = point;
			}

			m_currentBezierBorder.PointCollection = m_currentpolygon.PointCollection;
			m_currentBezierBorder.ContrlPointCollection = m_currentpolygon.ContrlPointCollection;
			m_currentBezierBorder.Refresh( true );
			m_currentpolygon.Refresh( true );

			UndoFmpBLDisableBezier undoFmpBLDisableBezier = new UndoFmpBLDisableBezier()
			{
				OwnerUIParts = this,
				IndexInAnchorPoints = indexInAnchorPoints,
				IndexInCurrentPolygon = indexInCurrentPolygon,
				ControlPointLeft = restoreLeftControlPoint,
				ControlPointRight = restoreRightControlPoint
			};

			// Selection state and handle visibility are recorded and changed only when the anchor
			// being flattened is the one that currently owns the visible Bezier handles.
			if ( m_currentAnchorPoint.Key.Equals( m_BezierPoint1.Tag ) )
			{
				undoFmpBLDisableBezier.IsRestoreBezier = true;
				undoFmpBLDisableBezier.IsSelected1 = m_BezierPoint1.IsSelected;
				undoFmpBLDisableBezier.IsSelected2 = m_BezierPoint2.IsSelected;
				SetBezierLineVisibility( false );
			}

			UndoUtils.Add( undoFmpBLDisableBezier );
		}

		/// <summary>
		/// Prepares an anchor thumb's context menu before it opens. Add is enabled only while the
		/// polygon has fewer than m_polygonMaxCount anchors, and delete only while it has more than
		/// m_polygonMinCount.
		/// </summary>
		private void Thumb_MouseRightButtonDown( object sender, MouseButtonEventArgs e )
		{
			Thumb thumb = sender as Thumb;

			// Single throws unless exactly one anchor has a Key equal to the thumb's DataContext
			// text, so Keys must be unique.
			AnchorPoint anchorPoint = m_anchorPoints.Where( o => o.Key == thumb.DataContext.ToString() ).Single();

			int anchorPoints = ( from p in m_anchorPoints
								 where p.Tag == anchorPoint.Tag
								 select p ).ToList().Count;

			foreach ( var control in thumb.ContextMenu.Items )
			{
				MenuItem menuItem = control as MenuItem;
				if ( menuItem != null )
				{
					// Menu items are matched by whether their header text contains the view-model
					// strings, not by reference.
					string header = menuItem.Header.ToString();
					if ( header != null && header.Contains( m_ViewModel.MenuItem_AddPoint ) )
					{
						if ( anchorPoints >= m_polygonMaxCount )
						{
							menuItem.IsEnabled = false;
						}
						else
						{
							menuItem.IsEnabled = true;
						}
					}
					else if ( header != null && header.Contains( m_ViewModel.MenuItem_DeletePoint ) )
					{
						if ( anchorPoints <= m_polygonMinCount )
						{
							menuItem.IsEnabled = false;
						}
						else
						{
							menuItem.IsEnabled = true;
						}
					}
				}
			}

			// The right-clicked anchor becomes current, and the menu commands that follow act on
			// it.
			m_currentAnchorPoint = anchorPoint;
		}

		/// <summary>
		/// In selector mode only, refreshes the anchor's stored location before a drag, so the X/Y
		/// deltas in Thumb_Polygon_DragDelta start from the thumb's actual place.
		/// </summary>
		private void Thumb_DragStarted( object sender, DragStartedEventArgs e )
		{
			if ( toolBar.SelectTools == SelectTools.Selector && sender is Thumb )
			{
				Thumb thumb = sender as Thumb;
				if ( thumb.DataContext.ToString() != null )
				{
					AnchorPoint anchorPoint = m_anchorPoints.Where( o => o.Key == thumb.DataContext.ToString() ).Single();
					anchorPoint.UpdateLocation();
				}
			}
		}

		/// <summary>
		/// Runs on every mouse move over an anchor thumb, including during drags. It broadcasts the
		/// current polygon's tag under BlackLevelRefreshPolygon and then recomputes the black level
		/// and the selection mask.
		/// </summary>
		private void Thumb_Polygon_OnMouseMove( object sender, MouseEventArgs e )
		{
			Mouse.SetCursor(Cursors.Hand);

			try
			{
				if ( m_currentpolygon == null )
				{
					DebugInfo.GetLocation();
					throw new InvalidOperationException( DebugInfo.FormatMessage( "m_currentpolygon is null" ) );
				}
			}
			catch ( InvalidOperationException ex )
			{
				LogUtils.Error( ex );
				return;
			}

            string? polygonTag = m_currentpolygon.Tag.ToString();
            if (polygonTag != null)
			{
                WeakReferenceMessenger.Default.Send<string, string>(polygonTag, MessageToken.BlackLevelRefreshPolygon);
            }

            UpdateBlackLevel();
			UpdateSeletecdMask();
		}

		/// <summary>
		/// Moves an anchor in selector mode and carries both of its control points with it by the
		/// same clamped delta, so the curve shape around the anchor is kept.
		/// </summary>
		private void Thumb_Polygon_DragDelta( object sender, DragDeltaEventArgs e )
		{
			if ( toolBar.SelectTools == SelectTools.Selector )
			{
				Thumb thumb = sender as Thumb;
				AnchorPoint anchorPoint = m_anchorPoints.Where( o => o.Key == thumb.DataContext.ToString() ).Single();
				var anchorPoints = ( from p in m_anchorPoints
									 where p.Tag == anchorPoint.Tag
									 select p ).ToList();

				m_currentpolygon = (CubicBezierPolygon)m_uiDictionary[anchorPoint.Tag];
				int index = anchorPoints.IndexOf( anchorPoint );
				double verticalChange = e.VerticalChange;
				double horizontalChange = e.HorizontalChange;

				// The clamping uses the same grid-in-canvas bounds as the handle drag, applied to
				// the anchor's own position.
				if ( anchorPoint.X + horizontalChange > ( gridContainer.Width + _canvas.Width ) / 2 )
				{
					horizontalChange = ( gridContainer.Width + _canvas.Width ) / 2 - anchorPoint.X;
				}
				if ( anchorPoint.X + horizontalChange < ( _canvas.Width - gridContainer.Width ) / 2 )
				{
					horizontalChange = ( _canvas.Width - gridContainer.Width ) / 2 - anchorPoint.X;
				}
				if ( anchorPoint.Y + verticalChange > ( gridContainer.Height + _canvas.Height ) / 2 )
				{
					verticalChange = ( gridContainer.Height + _canvas.Height ) / 2 - anchorPoint.Y;
				}
				if ( anchorPoint.Y + verticalChange < ( _canvas.Height - gridContainer.Height ) / 2 )
				{
					verticalChange = ( _canvas.Height - gridContainer.Height ) / 2 - anchorPoint.Y;
				}
				anchorPoint.X += horizontalChange;
				anchorPoint.Y += verticalChange;

				anchorPoint.Move();

				m_currentpolygon.PointCollection[index] = new Point( m_currentpolygon.PointCollection[index].X + horizontalChange, m_currentpolygon.PointCollection[index].Y + verticalChange );
				// For anchor 0 the pair is entry 0 and the last entry; for anchor i it is entries
				// 2*i-1 and 2*i.
				if ( index == 0 )
				{
					m_currentpolygon.ContrlPointCollection[0] = new Point( m_currentpolygon.ContrlPointCollection[index].X + horizontalChange, m_currentpolygon.ContrlPointCollection[index].Y + verticalChange );
					m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1] = new Point( m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1].X + horizontalChange, m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1].Y + verticalChange );
				}
				else
				{
					m_currentpolygon.ContrlPointCollection[2 * index - 1] = new Point( m_currentpolygon.ContrlPointCollection[2 * index - 1].X + horizontalChange, m_currentpolygon.ContrlPointCollection[2 * index - 1].Y + verticalChange );
					m_currentpolygon.ContrlPointCollection[2 * index] = new Point( m_currentpolygon.ContrlPointCollection[2 * index].X + horizontalChange, m_currentpolygon.ContrlPointCollection[2 * index].Y + verticalChange );
				}

				// When the anchor has Bezier enabled, both handle thumbs move by the same delta,
				// and the handle lines are redrawn from each handle to the new anchor position.
				if ( anchorPoint.IsEnableBezier )
				{
					m_BezierPoint1.X += horizontalChange;
					m_BezierPoint1.Y += verticalChange;
					m_BezierPoint2.X += horizontalChange;
					m_BezierPoint2.Y += verticalChange;

					m_BezierLine1.X1 = m_BezierPoint1.X;
					m_BezierLine1.Y1 = m_BezierPoint1.Y;
					m_BezierLine1.X2 = anchorPoint.X;
					m_BezierLine1.Y2 = anchorPoint.Y;

					m_BezierLine2.X1 = m_BezierPoint2.X;
					m_BezierLine2.Y1 = m_BezierPoint2.Y;
					m_BezierLine2.X2 = anchorPoint.X;
					m_BezierLine2.Y2 = anchorPoint.Y;

					m_BezierPoint1.Move();
					m_BezierPoint2.Move();
				}

				m_currentBezierBorder.PointCollection = m_currentpolygon.PointCollection;
				m_currentBezierBorder.ContrlPointCollection = m_currentpolygon.ContrlPointCollection;
				m_currentBezierBorder.Refresh( true );
				m_currentpolygon.Refresh( true );
			}
		}

		/// <summary>
		/// Marks border clicks as handled so they do not bubble to the elements under the border.
		/// </summary>
		private void BezierBorder_MouseUp( object sender, MouseButtonEventArgs e )
		{
			e.Handled = true;
		}

		private void BezierBorder_MouseMove( object sender, MouseEventArgs e )
		{
			Mouse.SetCursor( Cursors.Hand );
			e.Handled = true;
		}

		/// <summary>
		/// Stores the click position relative to the border in m_CurrentPolygonPoint and opens the
		/// border's menu. The add item is enabled only while the polygon is below m_polygonMaxCount
		/// anchors.
		/// </summary>
		private void BezierBorder_MouseRightButtonDown( object sender, MouseButtonEventArgs e )
		{
			m_CurrentPolygonPoint = e.GetPosition( m_currentBezierBorder );
			m_currentBezierBorder.ContextMenu.IsOpen = true;

			int anchorPointNum = ( from p in m_anchorPoints
								   where p.Tag == m_currentBezierBorder.Tag.ToString()
								   select p ).ToList().Count;

			foreach ( var control in m_currentBezierBorder.ContextMenu.Items )
			{
				MenuItem menuItem = control as MenuItem;
				if ( menuItem != null )
				{
					string header = menuItem.Header.ToString();
					if ( header != null && header.Contains( m_ViewModel.MenuItem_AddPoint ) )
					{
						if ( anchorPointNum >= m_polygonMaxCount )
						{
							menuItem.IsEnabled = false;
						}
						else
						{
							menuItem.IsEnabled = true;
						}
					}
				}
			}

			e.Handled = true;
		}

		/// <summary>
		/// In add mode, a left click on the border inserts a new anchor on the clicked segment.
		/// GetPointAndIndex returns the segment's starting anchor index and the point on the curve,
		/// with -1 meaning the click did not hit a segment.
		/// </summary>
		private void BezierBorder_MouseLeftButtonDown( object sender, MouseButtonEventArgs e )
		{
			if ( toolBar.SelectTools == SelectTools.Add )
			{
				Point point = e.GetPosition( m_currentBezierBorder );

				var anchorPoints = ( from p in m_anchorPoints
									 where p.Tag == m_currentBezierBorder.Tag.ToString()
									 select p ).ToList();

				var result = m_currentBezierBorder.GetPointAndIndex( point );
				int index = result.Item1;
				Point cp = result.Item2;

				if ( index == -1 ) return;

				m_currentAnchorPoint = anchorPoints[index];
				int globalIndex = m_anchorPoints.IndexOf( m_currentAnchorPoint );

				m_currentpolygon = (CubicBezierPolygon)m_uiDictionary[m_currentAnchorPoint.Tag];
				// The border works in the polygon's local coordinates, so the polygon's canvas
				// offset is added to get the new thumb's canvas position.
				double currentpolygonLeft = Canvas.GetLeft( m_currentpolygon );
				double currentpolygonTop = Canvas.GetTop( m_currentpolygon );

				//Update X, Y values of anchorpoints.
				foreach ( AnchorPoint item in m_anchorPoints )
				{
					item.UpdateLocation();
				}

				// The size check runs after every anchor location has been refreshed, and nothing
				// is inserted once the polygon has reached m_polygonMaxCount points.
				if ( m_currentpolygon.PointCollection.Count >= m_polygonMaxCount ) return;

				string? tag = m_currentpolygon.Tag.ToString();
				if ( tag == null ) return;

				//Insert point into PointCollection of Polygon and Anchor point reference.
				if ( index >= 0 && index < anchorPoints.Count - 1 )
				{
					AnchorPoint anchorPoint = new AnchorPoint( cp.X + currentpolygonLeft, cp.Y + currentpolygonTop, AnchorPointType.None, tag, m_currentAnchorPoint.Zindex, ""  );
					Thumb newThumb = anchorPoint.Draw();
					AddContentMenu( newThumb );
					// A new thumb needs the same event wiring as existing anchor thumbs to be
					// selectable, draggable and able to refresh the mask.
					newThumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
					newThumb.MouseMove += Thumb_Polygon_OnMouseMove;
					newThumb.DragDelta += Thumb_Polygon_DragDelta;
					newThumb.DragStarted += Thumb_DragStarted;
					newThumb.DragCompleted += Thumb_DragCompleted;

					m_Canvas.Children.Add( newThumb );
                    ResetThumb(newThumb);

                    m_anchorPoints.Insert( globalIndex + 1, anchorPoint );
					m_currentpolygon.PointCollection.Insert( index + 1, cp );
					m_currentpolygon.ContrlPointCollection.Insert( 2 * ( index + 1 ) - 1, cp );
					m_currentpolygon.ContrlPointCollection.Insert( 2 * ( index + 1 ), cp );
				}
				else if ( index == anchorPoints.Count - 1 )
				{
					AnchorPoint anchorPoint = new AnchorPoint( cp.X + currentpolygonLeft, cp.Y + currentpolygonTop, AnchorPointType.None, tag, m_currentAnchorPoint.Zindex, ""  );
					Thumb newThumb = anchorPoint.Draw();
					AddContentMenu( newThumb );
					newThumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
					newThumb.MouseMove += Thumb_Polygon_OnMouseMove;
					newThumb.DragDelta += Thumb_Polygon_DragDelta;
					newThumb.DragStarted += Thumb_DragStarted;
					newThumb.DragCompleted += Thumb_DragCompleted;

					m_Canvas.Children.Add( newThumb );
                    ResetThumb(newThumb);

                    m_anchorPoints.Insert( globalIndex + 1, anchorPoint );
					m_currentpolygon.PointCollection.Add( cp );
					m_currentpolygon.ContrlPointCollection.Insert( 2 * ( index + 1 ) - 1, cp );
					m_currentpolygon.ContrlPointCollection.Insert( 2 * ( index + 1 ), cp );
				}

				m_currentBezierBorder.PointCollection = m_currentpolygon.PointCollection;
				m_currentBezierBorder.ContrlPointCollection = m_currentpolygon.ContrlPointCollection;
				m_currentBezierBorder.Refresh( true );
				m_currentpolygon.Refresh( true );
				// The undo record keeps the click point and the global index at which the anchor
				// was inserted.
				UndoUtils.Add( new UndoFmpBLAddPointFromBorder() { OwnerUIParts = this, AnchorPoint = point, IndexInAnchorPoints = globalIndex + 1 } );
			}
			// The click is marked handled in every tool mode, not only in add mode.
			e.Handled = true;
		}

		private void BlendThumb_DragDelta( object sender, DragDeltaEventArgs e )
		{
		}

		#region private method
		/// <summary>
		/// Builds the polygon's four-item menu. Only the add item gets a click handler here; the
		/// other three start disabled, and Polygon_ContextMenu_Opened is attached to run each time
		/// the menu opens.
		/// </summary>
		private void AddContentMenu( CubicBezierPolygon polygon )
		{
			polygon.ContextMenu = new ContextMenu();

			MenuItem item1 = new MenuItem();
			item1.Header = m_ViewModel.MenuItem_AddPoint;
			item1.Click += AddItem_Click;
			polygon.ContextMenu.Items.Add( item1 );

			MenuItem item2 = new MenuItem();
			item2.Header = m_ViewModel.MenuItem_DeletePoint;
			item2.IsEnabled = false;
			polygon.ContextMenu.Items.Add( item2 );

			MenuItem item3 = new MenuItem();
			item3.Header = m_ViewModel.MenuItem_Enable;
			item3.IsEnabled = false;
			polygon.ContextMenu.Items.Add( item3 );

			MenuItem item4 = new MenuItem();
			item4.Header = m_ViewModel.MenuItem_Disable;
			item4.IsEnabled = false;
			polygon.ContextMenu.Items.Add( item4 );

			polygon.ContextMenu.Opened += Polygon_ContextMenu_Opened;
		}
		#endregion
	}
}
