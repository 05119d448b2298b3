/*
 * Copies points received for each edge of an edge-blending frame into the black-border,
 * keystone-area and adjustment-width values of this view model, and packs the view model's colour
 * values into the panel's six-entry colour array. Each point setter keeps a private copy of each
 * value next to the public property it assigns. The colour method writes into the panel's existing
 * array and returns that same array.
 */
using System;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using LorviZa.Common;
using LorviZa.Common.CommonEnum;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.Views.Pages;
using LorviZa.Views.Pages.Projector;
using LorviZa.Views.Pages.TestPattern;
using LorviZa.Views.Windows;

namespace LorviZa.ViewModels.ProjectorOnsite
{
    public partial class ProjectorBlackLevelOnsiteViewModel : BasePageViewModel
    {
        /// <summary>
        /// Setting black border slider bar value to image.
        /// </summary>
        public void SetBorderBlackValue(EdgeBlendingFrameType location, IIAPoint point)
        {
            // The flag is raised before any property is assigned and lowered after the switch, so
            // it stays true while the setters for the chosen edge run.
            isBorderValueChanging = true;

            switch (location)
            {
                case EdgeBlendingFrameType.LeftFrame:
                    // Casting to int truncates toward zero, so an X of 12.7 becomes 12 and -3.9
                    // becomes -3; the private field and the property then hold the same integer.
                    _preLeftBorderBlack = (int)point.X;
                    
                    LeftBlackBorderValue = _preLeftBorderBlack;

                    // The point's Y carries the keystone area for the same edge, so one point
                    // updates two values per edge.
                    _preLeftKeystoneArea = (int)point.Y;
                    LeftKeystoneAreaValue = _preLeftKeystoneArea;
                    break;
                case EdgeBlendingFrameType.UpperFrame:
                    _preUpperBorderBlack = (int)point.X;

                    UpperBlackBorderValue = _preUpperBorderBlack;

                    _preUpperKeystoneArea = (int)point.Y;
                    UpperKeystoneAreaValue = _preUpperKeystoneArea;

                    break;
                case EdgeBlendingFrameType.RightFrame:
                    _preRightBorderBlack = (int)point.X;

                    RightBlackBorderValue = _preRightBorderBlack;

                    _preRightKeystoneArea = (int)point.Y;
                    RightKeystoneAreaValue = _preRightKeystoneArea;

                    break;
                case EdgeBlendingFrameType.LowerFrame:
                    _preLowerBorderBlack = (int)point.X;

                    LowerBlackBorderValue = _preLowerBorderBlack;

                    _preLowerKeystoneArea = (int)point.Y;
                    LowerKeystoneAreaValue = _preLowerKeystoneArea;
                    break;
                // An unrecognised location changes nothing, but the flag is still reset below.
                default:
                    break;
            }
            isBorderValueChanging = false;
        }

        /// <summary>
        /// Only the point's X is used here and Y is ignored. This method does not touch the
        /// border-changing flag, and with no default case an unknown location leaves every value as
        /// it was.
        /// </summary>
        public void SetBorderBlackAdjustmentPointValue(EdgeBlendingFrameType location, IIAPoint point)
        {
            switch (location)
            {
                case EdgeBlendingFrameType.LeftFrame:
                    _preLeftAdjustmentBorderBlack = (int)point.X;
                    LeftAdjustmentWidth = _preLeftAdjustmentBorderBlack;       
                    break;
                case EdgeBlendingFrameType.UpperFrame:
                    _preUpperAdjustmentBorderBlack = (int)point.X;
                    UpperAdjustmentWidth = _preUpperAdjustmentBorderBlack;
                    break;
                case EdgeBlendingFrameType.RightFrame:
                    _preRightAdjustmentBorderBlack = (int)point.X;
                    RightAdjustmentWidth = _preRightAdjustmentBorderBlack;
                    break;
                case EdgeBlendingFrameType.LowerFrame:
                    _preLowerAdjustmentBorderBlack = (int)point.X;
                    LowerAdjustmentWidth = _preLowerAdjustmentBorderBlack;                      
                    break;
            }
        }

        public RmiaColorRGB[] SetMiddlePanelRmiaRGB()
        {

            // This fresh six-element array is returned only on the error path, with default
            // entries; the normal path returns the panel's populated array.
            RmiaColorRGB[] RmiaColors = new RmiaColorRGB[6];
            // The null check throws and catches its own exception so that the missing panel is
            // logged and the method falls back to the default array instead of failing.
            try
            {
                DebugInfo.GetLocation();
                if (_edgeBlendingPanel == null)
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("_edgeBlendingPanel is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return RmiaColors;
            }

            // Slot 0 holds the non-overlapped colour; slot 1 holds the general back-border colour;
            // slots 2 to 5 hold the left, upper, right and lower back-border colours in that
            // order. Callers and the panel rely on this index order.
            _edgeBlendingPanel.RmiaColorRGBArray[0].R = (byte)NonOverlappedRValue;
            _edgeBlendingPanel.RmiaColorRGBArray[0].G = (byte)NonOverlappedGValue;
            _edgeBlendingPanel.RmiaColorRGBArray[0].B = (byte)NonOverlappedBValue;
            _edgeBlendingPanel.RmiaColorRGBArray[1].R = (byte)BackBorderRValue;
            _edgeBlendingPanel.RmiaColorRGBArray[1].G = (byte)BackBorderGValue;
            _edgeBlendingPanel.RmiaColorRGBArray[1].B = (byte)BackBorderBValue;
            _edgeBlendingPanel.RmiaColorRGBArray[2].R = (byte)BackBorderRValueLeft;
            _edgeBlendingPanel.RmiaColorRGBArray[2].G = (byte)BackBorderGValueLeft;
            _edgeBlendingPanel.RmiaColorRGBArray[2].B = (byte)BackBorderBValueLeft;
            _edgeBlendingPanel.RmiaColorRGBArray[3].R = (byte)BackBorderRValueUpper;
            _edgeBlendingPanel.RmiaColorRGBArray[3].G = (byte)BackBorderGValueUpper;
            _edgeBlendingPanel.RmiaColorRGBArray[3].B = (byte)BackBorderBValueUpper;
            _edgeBlendingPanel.RmiaColorRGBArray[4].R = (byte)BackBorderRValueRight;
            _edgeBlendingPanel.RmiaColorRGBArray[4].G = (byte)BackBorderGValueRight;
            _edgeBlendingPanel.RmiaColorRGBArray[4].B = (byte)BackBorderBValueRight;
            _edgeBlendingPanel.RmiaColorRGBArray[5].R = (byte)BackBorderRValueLower;
            _edgeBlendingPanel.RmiaColorRGBArray[5].G = (byte)BackBorderGValueLower;
            _edgeBlendingPanel.RmiaColorRGBArray[5].B = (byte)BackBorderBValueLower;

            // The caller receives the panel's own array, not a copy, so changes to it are seen by
            // the panel and later calls overwrite what an earlier caller holds.
            return _edgeBlendingPanel.RmiaColorRGBArray;
        }
    }
}
