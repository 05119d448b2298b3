/*
 * Turns the masking shapes drawn on the panel's canvas into projector marker records, packs those
 * records into a byte payload and sends it to the projector controller. CreateMarkerInfo reads
 * shared panel state to do this: m_uiDictionary to find the shape element for a key,
 * m_anchorPoints for its corner or curve points, m_currentAnchorPoint for the selected point, and
 * m_ViewModel's FlipX/FlipY together with the _canvas size for mirroring. The MarkerInfo list it
 * returns is the input CreateMarkerData serialises, and those bytes are what SendMarkerData wraps
 * as Mask data. SetPolygonUnselected clears the IsSelected state that CreateMarkerInfo reads when
 * flagging a marker as selected.
 */
using LorviZa.Common;
using LorviZa.Controller;
using LorviZa.Controls;
using LorviZa.ViewModels.Projector;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Controls.Ribbon;
using Wpf.Ui.Controls;
using Point = System.Windows.Point;
using Rectangle = System.Windows.Shapes.Rectangle;
using LorviZa.Service;
using System.Threading.Channels;
using System.IO.Compression;
using Newtonsoft.Json;
using System.Diagnostics.Eventing.Reader;
using System.Windows.Media.Media3D;

namespace LorviZa.Views.Pages.Projector
{
    /// <summary>
    /// ProjectorMaskingAdjustPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class ProjectorMaskingAdjustPanel : Wpf.Ui.Controls.UiPage
    {
        //create info
        private List<MarkerInfo> CreateMarkerInfo(string guid, bool isEnable)
        {
            // The list comes back empty in several cases: when isEnable is false, when the key is
            // "Default", when an Image or Ellipse has fewer than four anchors, and when the key
            // matches no element and is not "Line".
            List<MarkerInfo> infos = new List<MarkerInfo>();
            if (isEnable)
            {
                // Keys found in m_uiDictionary are drawn shapes. Any other key falls through to
                // the fixed "Line" guide handling below.
                if (m_uiDictionary.ContainsKey(guid))
                {
                    // The element's runtime type, not the key, chooses which branch builds the
                    // markers.
                    var item = m_uiDictionary[guid];
                    var x = Canvas.GetLeft(item);
                    var y = Canvas.GetTop(item);
                    // Images and ellipses are both treated as four-corner shapes. Their anchors
                    // are found by the element's Tag string, not by the key passed in.
                    if (item is System.Windows.Controls.Image)
                    {
                        if (!guid.Equals("Default"))
                        {
                            // Only the first four matching anchors are used, and their order in
                            // m_anchorPoints decides which corner each index stands for.
                            var anchorList = m_anchorPoints.Where(o => o.Tag.Equals(((System.Windows.Controls.Image)item).Tag.ToString())).ToList();
                            // Fewer than four corners means the shape is incomplete, so the empty
                            // list is returned before any index is read.
                            if (anchorList.Count < 4)
                                return infos;
                            // Each flip case mirrors coordinates across the canvas (x becomes
                            // Width - x, y becomes Height - y) and also reorders the corners, so
                            // the emitted order follows the mirrored shape. Example on a 1920x1080
                            // canvas: anchor (100, 200) flipped on both axes is sent as (1820,
                            // 880). A marker's selected flag is true only when that exact anchor
                            // object is m_currentAnchorPoint and its IsSelected is true.
                            if (m_ViewModel.FlipY == -1 && m_ViewModel.FlipX == -1)
                            {
                                // Both axes flipped: the stored order becomes 3, 2, 0, 1, with
                                // both coordinates mirrored.
                                infos.Add(new MarkerInfo(_canvas.Width - anchorList[3].X, _canvas.Height - anchorList[3].Y, m_currentAnchorPoint != null && m_currentAnchorPoint == anchorList[3] && m_currentAnchorPoint.IsSelected == true));
                                infos.Add(new MarkerInfo(_canvas.Width - anchorList[2].X, _canvas.Height - anchorList[2].Y, m_currentAnchorPoint != null && m_currentAnchorPoint == anchorList[2] && m_currentAnchorPoint.IsSelected == true));
                                infos.Add(new MarkerInfo(_canvas.Width - anchorList[0].X, _canvas.Height - anchorList[0].Y, m_currentAnchorPoint != null && m_currentAnchorPoint == anchorList[0] && m_currentAnchorPoint.IsSelected == true));
                                infos.Add(new MarkerInfo(_canvas.Width - anchorList[1].X, _canvas.Height - anchorList[1].Y, m_currentAnchorPoint != null && m_currentAnchorPoint == anchorList[1] && m_currentAnchorPoint.IsSelected == true));
                            }
                            else if (m_ViewModel.FlipY == -1 && m_ViewModel.FlipX == 1)
                            {
                                // Vertical flip only: the order is 2, 3, 1, 0, and only Y is
                                // mirrored.
                                infos.Add(new MarkerInfo(anchorList[2].X, _canvas.Height - anchorList[2].Y, m_currentAnchorPoint != null && m_currentAnchorPoint == anchorList[2] && m_currentAnchorPoint.IsSelected == true));
                                infos.Add(new MarkerInfo(anchorList[3].X, _canvas.Height - anchorList[3].Y, m_currentAnchorPoint != null && m_currentAnchorPoint == anchorList[3] && m_currentAnchorPoint.IsSelected == true));
                                infos.Add(new MarkerInfo(anchorList[1].X, _canvas.Height - anchorList[1].Y, m_currentAnchorPoint != null && m_currentAnchorPoint == anchorList[1] && m_currentAnchorPoint.IsSelected == true));
                                infos.Add(new MarkerInfo(anchorList[0].X, _canvas.Height - anchorList[0].Y, m_currentAnchorPoint != null && m_currentAnchorPoint == anchorList[0] && m_currentAnchorPoint.IsSelected == true));
                            }
                            else if (m_ViewModel.FlipY == 1 && m_ViewModel.FlipX == -1)
                            {
                                // Horizontal flip only: the order is 1, 0, 2, 3, and only X is
                                // mirrored.
                                infos.Add(new MarkerInfo(_canvas.Width - anchorList[1].X, anchorList[1].Y, m_currentAnchorPoint != null && m_currentAnchorPoint == anchorList[1] && m_currentAnchorPoint.IsSelected == true));
                                infos.Add(new MarkerInfo(_canvas.Width - anchorList[0].X, anchorList[0].Y, m_currentAnchorPoint != null && m_currentAnchorPoint == anchorList[0] && m_currentAnchorPoint.IsSelected == true));
                                infos.Add(new MarkerInfo(_canvas.Width - anchorList[2].X, anchorList[2].Y, m_currentAnchorPoint != null && m_currentAnchorPoint == anchorList[2] && m_currentAnchorPoint.IsSelected == true));
                                infos.Add(new MarkerInfo(_canvas.Width - anchorList[3].X, anchorList[3].Y, m_currentAnchorPoint != null && m_currentAnchorPoint == anchorList[3] && m_currentAnchorPoint.IsSelected == true));
                            }
                            else
                            {
                                // Any other FlipX/FlipY combination, including no flip, sends the
                                // stored coordinates unchanged in the order 0, 1, 3, 2.
                                infos.Add(new MarkerInfo(anchorList[0].X, anchorList[0].Y, m_currentAnchorPoint != null && m_currentAnchorPoint == anchorList[0] && m_currentAnchorPoint.IsSelected == true));
                                infos.Add(new MarkerInfo(anchorList[1].X, anchorList[1].Y, m_currentAnchorPoint != null && m_currentAnchorPoint == anchorList[1] && m_currentAnchorPoint.IsSelected == true));
                                infos.Add(new MarkerInfo(anchorList[3].X, anchorList[3].Y, m_currentAnchorPoint != null && m_currentAnchorPoint == anchorList[3] && m_currentAnchorPoint.IsSelected == true));
                                infos.Add(new MarkerInfo(anchorList[2].X, anchorList[2].Y, m_currentAnchorPoint != null && m_currentAnchorPoint == anchorList[2] && m_currentAnchorPoint.IsSelected == true));
                            }
                        }
                    }
                    else if (item is Ellipse)
                    {
                        // Uses the same Tag lookup, four-anchor check and flip-dependent ordering
                        // as the Image branch, but without the "Default" exclusion.
                        var anchorList = m_anchorPoints.Where(o => o.Tag.Equals(((Ellipse)item).Tag.ToString())).ToList();
                        if (anchorList.Count < 4)
                            return infos;
                        if (m_ViewModel.FlipY == -1 && m_ViewModel.FlipX == -1)
                        {
                            infos.Add(new MarkerInfo(_canvas.Width - anchorList[3].X, _canvas.Height - anchorList[3].Y, m_currentAnchorPoint != null && m_currentAnchorPoint == anchorList[3] && m_currentAnchorPoint.IsSelected == true));
                            infos.Add(new MarkerInfo(_canvas.Width - anchorList[2].X, _canvas.Height - anchorList[2].Y, m_currentAnchorPoint != null && m_currentAnchorPoint == anchorList[2] && m_currentAnchorPoint.IsSelected == true));
                            infos.Add(new MarkerInfo(_canvas.Width - anchorList[0].X, _canvas.Height - anchorList[0].Y, m_currentAnchorPoint != null && m_currentAnchorPoint == anchorList[0] && m_currentAnchorPoint.IsSelected == true));
                            infos.Add(new MarkerInfo(_canvas.Width - anchorList[1].X, _canvas.Height - anchorList[1].Y, m_currentAnchorPoint != null && m_currentAnchorPoint == anchorList[1] && m_currentAnchorPoint.IsSelected == true));
                        }
                        else if (m_ViewModel.FlipY == -1 && m_ViewModel.FlipX == 1)
                        {
                            infos.Add(new MarkerInfo(anchorList[2].X, _canvas.Height - anchorList[2].Y, m_currentAnchorPoint != null && m_currentAnchorPoint == anchorList[2] && m_currentAnchorPoint.IsSelected == true));
                            infos.Add(new MarkerInfo(anchorList[3].X, _canvas.Height - anchorList[3].Y, m_currentAnchorPoint != null && m_currentAnchorPoint == anchorList[3] && m_currentAnchorPoint.IsSelected == true));
                            infos.Add(new MarkerInfo(anchorList[1].X, _canvas.Height - anchorList[1].Y, m_currentAnchorPoint != null && m_currentAnchorPoint == anchorList[1] && m_currentAnchorPoint.IsSelected == true));
                            infos.Add(new MarkerInfo(anchorList[0].X, _canvas.Height - anchorList[0].Y, m_currentAnchorPoint != null && m_currentAnchorPoint == anchorList[0] && m_currentAnchorPoint.IsSelected == true));
                        }
                        else if (m_ViewModel.FlipY == 1 && m_ViewModel.FlipX == -1)
                        {
                            infos.Add(new MarkerInfo(_canvas.Width - anchorList[1].X, anchorList[1].Y, m_currentAnchorPoint != null && m_currentAnchorPoint == anchorList[1] && m_currentAnchorPoint.IsSelected == true));
                            infos.Add(new MarkerInfo(_canvas.Width - anchorList[0].X, anchorList[0].Y, m_currentAnchorPoint != null && m_currentAnchorPoint == anchorList[0] && m_currentAnchorPoint.IsSelected == true));
                            infos.Add(new MarkerInfo(_canvas.Width - anchorList[2].X, anchorList[2].Y, m_currentAnchorPoint != null && m_currentAnchorPoint == anchorList[2] && m_currentAnchorPoint.IsSelected == true));
                            infos.Add(new MarkerInfo(_canvas.Width - anchorList[3].X, anchorList[3].Y, m_currentAnchorPoint != null && m_currentAnchorPoint == anchorList[3] && m_currentAnchorPoint.IsSelected == true));
                        }
                        else
                        {
                            infos.Add(new MarkerInfo(anchorList[0].X, anchorList[0].Y, m_currentAnchorPoint != null && m_currentAnchorPoint == anchorList[0] && m_currentAnchorPoint.IsSelected == true));
                            infos.Add(new MarkerInfo(anchorList[1].X, anchorList[1].Y, m_currentAnchorPoint != null && m_currentAnchorPoint == anchorList[1] && m_currentAnchorPoint.IsSelected == true));
                            infos.Add(new MarkerInfo(anchorList[3].X, anchorList[3].Y, m_currentAnchorPoint != null && m_currentAnchorPoint == anchorList[3] && m_currentAnchorPoint.IsSelected == true));
                            infos.Add(new MarkerInfo(anchorList[2].X, anchorList[2].Y, m_currentAnchorPoint != null && m_currentAnchorPoint == anchorList[2] && m_currentAnchorPoint.IsSelected == true));
                        }
                    }
                    else if (item is CubicBezierPolygon)
                    {
                        var polygon = (CubicBezierPolygon)item;
                        // The anchors are copied into new AnchorPoint objects so the mirroring
                        // below changes only the copies. The shared m_anchorPoints positions stay
                        // untouched. Here the anchors are matched by the key passed in rather than
                        // by an element Tag.
                        List<AnchorPoint> anchorList = new List<AnchorPoint>();
                        //get anchor point list
                        foreach (var a in m_anchorPoints.Where(o => o.Tag.Equals(guid)).ToList())
                        {
                            anchorList.Add(new AnchorPoint(a.X, a.Y, AnchorPointType.None, a.Tag, a.Zindex, a.Key));
                        }
                        //calc
                        if (m_ViewModel.FlipY == -1 && m_ViewModel.FlipX == -1)
                        {
                            // The same axis rules as the four-corner shapes apply, but the stored
                            // point order is kept at this stage; the order is settled after the
                            // start point is chosen.
                            anchorList.ForEach(p =>
                            {
                                p.X = _canvas.Width - p.X;
                                p.Y = _canvas.Height - p.Y;
                            });
                        }
                        else if (m_ViewModel.FlipY == -1 && m_ViewModel.FlipX == 1)
                        {
                            anchorList.ForEach(p =>
                            {
                                p.Y = _canvas.Height - p.Y;
                            });
                        }
                        else if (m_ViewModel.FlipY == 1 && m_ViewModel.FlipX == -1)
                        {
                            anchorList.ForEach(p =>
                            {
                                p.X = _canvas.Width - p.X;
                            });
                        }
                        // Finds the index of the topmost point after mirroring, breaking ties by
                        // the leftmost. Example: for points (10,50), (5,20), (30,20), (40,60), two
                        // points share Y 20 and X 5 is smaller, so the index is 1. The emitted
                        // sequence starts at that point.
                        var id = anchorList.Select((point, index) => (index, point))
                                   .MinBy(item => (item.point.Y, item.point.X))
                                   .index;
                        // Mirroring on a single axis reverses the winding of the outline, so the
                        // points are walked backwards here. This gives the same turning direction
                        // as the unflipped and double-flipped cases. With start index 1 of 4
                        // points, this order is 1, 0, 3, 2, while the forward order below is 1, 2,
                        // 3, 0.
                        if (m_ViewModel.FlipY == -1 && m_ViewModel.FlipX == 1 || m_ViewModel.FlipY == 1 && m_ViewModel.FlipX == -1)
                        {
                            for (int i = id; i >= 0; i--)
                            {
                                // Selection is compared by Key because the list holds fresh
                                // copies, so a reference comparison with m_currentAnchorPoint
                                // could never match.
                                infos.Add(new MarkerInfo(anchorList[i].X, anchorList[i].Y, m_currentAnchorPoint != null && m_currentAnchorPoint.Key.Equals(anchorList[i].Key) == true && m_currentAnchorPoint.IsSelected == true));
                            }
                            // Wraps from the last point down to just past the start, so each point
                            // is emitted exactly once.
                            for (int i = anchorList.Count - 1; i > id; i--)
                            {
                                infos.Add(new MarkerInfo(anchorList[i].X, anchorList[i].Y, m_currentAnchorPoint != null && m_currentAnchorPoint.Key.Equals(anchorList[i].Key) == true && m_currentAnchorPoint.IsSelected == true));
                            }
                        }
                        else
                        {
                            // Forward walk: from the start index to the end, then wrapping from 0
                            // up to just before it, so each point appears once.
                            for (int i = id; i < anchorList.Count; i++)
                            {
                                infos.Add(new MarkerInfo(anchorList[i].X, anchorList[i].Y, m_currentAnchorPoint != null && m_currentAnchorPoint.Key.Equals(anchorList[i].Key) == true && m_currentAnchorPoint.IsSelected == true));
                            }
                            for (int i = 0; i < id; i++)
                            {
                                infos.Add(new MarkerInfo(anchorList[i].X, anchorList[i].Y, m_currentAnchorPoint != null && m_currentAnchorPoint.Key.Equals(anchorList[i].Key) == true && m_currentAnchorPoint.IsSelected == true));
                            }
                        }
                    }
                }
                else
                {
                    // The "Line" key builds twelve markers from fixed tags, in the order top,
                    // right, bottom, left, each given as end 1, middle, end 2. These points are
                    // sent as stored, with no flip applied. Single throws
                    // InvalidOperationException when a tag has zero or several matching anchors.
                    if (guid.Equals("Line") && m_anchorPoints.Count > 0)
                    {
                        var anchor = m_anchorPoints.Where(o => o.Tag.Equals("UpLine1")).Single();
                        infos.Add(new MarkerInfo(anchor.X, anchor.Y, m_currentAnchorPoint != null && m_currentAnchorPoint == anchor && m_currentAnchorPoint.IsSelected == true));
                        anchor = m_anchorPoints.Where(o => o.Tag.Equals("UpLineMid")).Single();
                        infos.Add(new MarkerInfo(anchor.X, anchor.Y, m_currentAnchorPoint != null && m_currentAnchorPoint == anchor && m_currentAnchorPoint.IsSelected == true));
                        anchor = m_anchorPoints.Where(o => o.Tag.Equals("UpLine2")).Single();
                        infos.Add(new MarkerInfo(anchor.X, anchor.Y, m_currentAnchorPoint != null && m_currentAnchorPoint == anchor && m_currentAnchorPoint.IsSelected == true));
                        anchor = m_anchorPoints.Where(o => o.Tag.Equals("RightLine1")).Single();
                        infos.Add(new MarkerInfo(anchor.X, anchor.Y, m_currentAnchorPoint != null && m_currentAnchorPoint == anchor && m_currentAnchorPoint.IsSelected == true));
                        anchor = m_anchorPoints.Where(o => o.Tag.Equals("RightLineMid")).Single();
                        infos.Add(new MarkerInfo(anchor.X, anchor.Y, m_currentAnchorPoint != null && m_currentAnchorPoint == anchor && m_currentAnchorPoint.IsSelected == true));
                        anchor = m_anchorPoints.Where(o => o.Tag.Equals("RightLine2")).Single();
                        infos.Add(new MarkerInfo(anchor.X, anchor.Y, m_currentAnchorPoint != null && m_currentAnchorPoint == anchor && m_currentAnchorPoint.IsSelected == true));
                        anchor = m_anchorPoints.Where(o => o.Tag.Equals("DownLine1")).Single();
                        infos.Add(new MarkerInfo(anchor.X, anchor.Y, m_currentAnchorPoint != null && m_currentAnchorPoint == anchor && m_currentAnchorPoint.IsSelected == true));
                        anchor = m_anchorPoints.Where(o => o.Tag.Equals("DownLineMid")).Single();
                        infos.Add(new MarkerInfo(anchor.X, anchor.Y, m_currentAnchorPoint != null && m_currentAnchorPoint == anchor && m_currentAnchorPoint.IsSelected == true));
                        anchor = m_anchorPoints.Where(o => o.Tag.Equals("DownLine2")).Single();
                        infos.Add(new MarkerInfo(anchor.X, anchor.Y, m_currentAnchorPoint != null && m_currentAnchorPoint == anchor && m_currentAnchorPoint.IsSelected == true));
                        anchor = m_anchorPoints.Where(o => o.Tag.Equals("LeftLine1")).Single();
                        infos.Add(new MarkerInfo(anchor.X, anchor.Y, m_currentAnchorPoint != null && m_currentAnchorPoint == anchor && m_currentAnchorPoint.IsSelected == true));
                        anchor = m_anchorPoints.Where(o => o.Tag.Equals("LeftLineMid")).Single();
                        infos.Add(new MarkerInfo(anchor.X, anchor.Y, m_currentAnchorPoint != null && m_currentAnchorPoint == anchor && m_currentAnchorPoint.IsSelected == true));
                        anchor = m_anchorPoints.Where(o => o.Tag.Equals("LeftLine2")).Single();
                        infos.Add(new MarkerInfo(anchor.X, anchor.Y, m_currentAnchorPoint != null && m_currentAnchorPoint == anchor && m_currentAnchorPoint.IsSelected == true));
                    }
                }
            }
            return infos;
        }

        //create marker data
        private byte[] CreateMarkerData(List<MarkerInfo> infos)
        {
            // Layout: one count byte, then eleven bytes per marker. Two markers give 1 + 2 * 11 =
            // 23 bytes, with marker i starting at offset i * 11 + 1.
            byte[] markerData = new byte[(infos.Count * 11) + 1];
            // The count is cast to a byte, so only its low eight bits are kept. With 256 markers,
            // 0 would be written while the array still holds all of them.
            markerData[0] = (byte)(infos.Count);
            for (int i = 0; i < infos.Count; i++)
            {
                // Each colour is written as its three low bytes, least significant first, and any
                // higher byte is dropped. For example, 0xAABBCC becomes CC, BB, AA.
                markerData[(i * 11) + 1] = (byte)(infos[i].markerColor & 0xFF);
                markerData[(i * 11) + 2] = (byte)((infos[i].markerColor >> 8) & 0xFF);
                markerData[(i * 11) + 3] = (byte)((infos[i].markerColor >> 16) & 0xFF);
                markerData[(i * 11) + 4] = (byte)(infos[i].markerInnerColor & 0xFF);
                markerData[(i * 11) + 5] = (byte)((infos[i].markerInnerColor >> 8) & 0xFF);
                markerData[(i * 11) + 6] = (byte)((infos[i].markerInnerColor >> 16) & 0xFF);
                // markerProp is copied as a single byte after the two colours.
                markerData[(i * 11) + 7] = infos[i].markerProp;
                // Positions use the opposite byte order from the colours: the Int16 value is
                // written high byte first. A posX of 300 (0x012C) becomes 0x01 then 0x2C.
                // Convert.ToInt16 throws OverflowException for values outside -32768 to 32767, and
                // a negative position is written as its two's complement bytes.
                markerData[(i * 11) + 8] = (byte)((Convert.ToInt16(infos[i].posX) >> 8) & 0xFF);
                markerData[(i * 11) + 9] = (byte)(Convert.ToInt16(infos[i].posX) & 0xFF);
                markerData[(i * 11) + 10] = (byte)((Convert.ToInt16(infos[i].posY) >> 8) & 0xFF);
                markerData[(i * 11) + 11] = (byte)(Convert.ToInt16(infos[i].posY) & 0xFF);
            }
            return markerData;
        }

        //send masking marker info
        private void SendMarkerData(byte[] data)
        {
            // The controller is looked up by this panel's _objectId. If the lookup gives null or
            // an object that is not a ProjectorController, the as cast yields null and nothing is
            // sent, with no error reported.
            ProjectorController ctrl = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, _objectId) as ProjectorController;
            if (ctrl != null)
            {
                IIAFmpCgiContent content = new IIAFmpCgiContent();
                IIAFmpCgiData cgidata = new IIAFmpCgiData();
                // The payload is tagged as Mask data, added to the content's data list and handed
                // to the controller in one call.
                cgidata.DataType = FmpCgiDataTypes.Mask;
                cgidata.Data = data;
                content.FmpCgiDataList.Add(cgidata);
                ctrl.SendMaskingMarkerData(content);
            }
        }

        /// <summary>
        /// Clears IsSelected on every anchor in m_anchorPoints, not only the given polygon's, and
        /// hides the four guide lines. Afterwards no anchor in that list counts as selected when
        /// CreateMarkerInfo builds markers.
        /// </summary>
        private void SetPolygonUnselected(CubicBezierPolygon polygon)
        {
            foreach (var item in m_anchorPoints)
            {
                item.IsSelected = false;
            }
            m_LineLeft.Visibility = Visibility.Hidden;
            m_LineRight.Visibility = Visibility.Hidden;
            m_LineUp.Visibility = Visibility.Hidden;
            m_LineDown.Visibility = Visibility.Hidden;
        }
    }
}
