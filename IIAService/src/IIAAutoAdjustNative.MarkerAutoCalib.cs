/*
 * Forwards calls for mark detection, LED mark detection, geometric auto-calibration, marker lists,
 * LED marker lists, calibration info and calibration point tables to iiaaadj-prefixed functions of
 * matching name. Each public method forwards its arguments unchanged and in the same order, and
 * returns that function's result if there is one. The first argument is always the iAutoAdjustLib
 * handle. The second is usually an object handle from one of the Create methods here, which the
 * caller later hands to the matching Release method. This part of the class keeps no fields, so
 * lifetimes and call order rest entirely with the handles the caller holds.
 */
using LorviZa.Model;
using System;
using System.Text;

namespace LorviZa.Service
{
	public unsafe partial class IIAAutoAdjustNative
	{
		/// <summary>
		/// Fetches one initial marker by position idx. The result is written through the ref
		/// parameter into the caller's variable, so the caller reads marker after the call instead
		/// of a return value.
		/// </summary>
		public void DetectMark_GetInitialMarker(IntPtr iAutoAdjustLib, IntPtr phDetectMark, uint idx, ref RmiaPosition2D marker)
		{
			iiaaadjDetectMark_GetInitialMarker(iAutoAdjustLib, phDetectMark, idx, ref marker);
		}
		/// <summary>
		/// Returns the recalibration marker-info handle exactly as received. No check happens here,
		/// so IntPtr.Zero or any other value reaches the caller unchanged.
		/// </summary>
		public IntPtr DetectMark_GetRecalibMarkerInfo(IntPtr iAutoAdjustLib, IntPtr phDetectMark)
		{
			return iiaaadjDetectMark_GetRecalibMarkerInfo(iAutoAdjustLib, phDetectMark);
		}
		/// <summary>
		/// The count comes back as int, but DetectMark_GetRecalibMarker takes a uint index, so a
		/// caller looping i from 0 while i &lt; count casts each i. For a count of 4 that gives
		/// indices 0 to 3. A zero or negative count makes such a loop run no times.
		/// </summary>
		public int DetectMark_GetRecalibMarkerNum(IntPtr iAutoAdjustLib, IntPtr phDetectMark)
		{
			return iiaaadjDetectMark_GetRecalibMarkerNum(iAutoAdjustLib, phDetectMark);
		}
		/// <summary>
		/// Same ref pattern as DetectMark_GetInitialMarker: idx picks the entry and the callee
		/// writes it into the caller's marker.
		/// </summary>
		public void DetectMark_GetRecalibMarker(IntPtr iAutoAdjustLib, IntPtr phDetectMark, uint idx, ref RmiaPosition2D marker)
		{
			iiaaadjDetectMark_GetRecalibMarker(iAutoAdjustLib, phDetectMark, idx, ref marker);
		}
		/// <summary>
		/// Returns the recalibration image handle unchanged, with no null or zero check in this
		/// wrapper.
		/// </summary>
		public IntPtr DetectMark_GetRecalibImage(IntPtr iAutoAdjustLib, IntPtr phDetectMark)
		{
			return iiaaadjDetectMark_GetRecalibImage(iAutoAdjustLib, phDetectMark);
		}

		/// <summary>
		/// Returns a new handle for the image-only detector. The wrapper keeps no copy, so the
		/// caller must hold it to pass as phDetectMarkOnlyImages to the DetectMarkOnlyImages_
		/// methods and finally to ReleaseDetectMarkOnlyImages.
		/// </summary>
		public IntPtr CreateDetectMarkOnlyImages(IntPtr iAutoAdjustLib)
		{
			return iiaaadjCreateDetectMarkOnlyImages(iAutoAdjustLib);
		}

		/// <summary>
		/// The handle is passed by value, so the caller's own IntPtr variable still holds the old
		/// value after this returns. Clearing it is up to the caller if it must not be reused.
		/// </summary>
		public void ReleaseDetectMarkOnlyImages(IntPtr iAutoAdjustLib, IntPtr phDetectMarkOnlyImages)
		{
			iiaaadjReleaseDetectMarkOnlyImages(iAutoAdjustLib, phDetectMarkOnlyImages);
		}

		/// <summary>
		/// Forwards the handle as is. The wrapper does not track whether initialization has already
		/// happened, so repeated calls all reach the callee.
		/// </summary>
		public void DetectMarkOnlyImages_Initialize(IntPtr iAutoAdjustLib, IntPtr phDetectMarkOnlyImages)
		{
			iiaaadjDetectMarkOnlyImages_Initialize(iAutoAdjustLib, phDetectMarkOnlyImages);
		}

		/// <summary>
		/// Hands on the parameter handle phIDectMarkParam and the working-directory string as
		/// given. Null or empty strings are not checked here and pass straight through.
		/// </summary>
		public void DetectMarkOnlyImages_SetParams(IntPtr iAutoAdjustLib, IntPtr phDetectMarkOnlyImages, IntPtr phIDectMarkParam, string pszWorkDir)
		{
			iiaaadjDetectMarkOnlyImages_SetParams(iAutoAdjustLib, phDetectMarkOnlyImages, phIDectMarkParam, pszWorkDir);
		}

		/// <summary>
		/// Starts the initial detection run on the image-only detector. The call returns nothing,
		/// so the caller checks progress through DetectMarkOnlyImages_GetDetectMarkStatus.
		/// </summary>
		public void DetectMarkOnlyImages_StartInitialDetectMark(IntPtr iAutoAdjustLib, IntPtr phDetectMarkOnlyImages)
		{
			iiaaadjDetectMarkOnlyImages_StartInitialDetectMark(iAutoAdjustLib, phDetectMarkOnlyImages);
		}

		/// <summary>
		/// Unlike the initial start, this one takes an extra image handle, phIInitialImage, which
		/// is forwarded untouched along with the detector handle.
		/// </summary>
		public void DetectMarkOnlyImages_StartRecalibDetectMark(IntPtr iAutoAdjustLib, IntPtr phDetectMarkOnlyImages, IntPtr phIInitialImage)
		{
			iiaaadjDetectMarkOnlyImages_StartRecalibDetectMark(iAutoAdjustLib, phDetectMarkOnlyImages, phIInitialImage);
		}

		/// <summary>
		/// dwImgType and the video frame handle are passed through uninterpreted. Their meaning and
		/// valid values are defined only by the callee.
		/// </summary>
		public void DetectMarkOnlyImages_SendCaptureImage(IntPtr iAutoAdjustLib, IntPtr phDetectMarkOnlyImages, uint dwImgType, IntPtr phIVideoFrame)
		{
			iiaaadjDetectMarkOnlyImages_SendCaptureImage(iAutoAdjustLib, phDetectMarkOnlyImages, dwImgType, phIVideoFrame);
		}

		/// <summary>
		/// Returns the raw int status. No status codes are mapped or tested in this class, so
		/// callers must interpret the number themselves.
		/// </summary>
		public int DetectMarkOnlyImages_GetDetectMarkStatus(IntPtr iAutoAdjustLib, IntPtr phDetectMarkOnlyImages)
		{
			return iiaaadjDetectMarkOnlyImages_GetDetectMarkStatus(iAutoAdjustLib, phDetectMarkOnlyImages);
		}

		/// <summary>
		/// Forwards the stop request. There is no return value, so any outcome is observable only
		/// through later status or result calls.
		/// </summary>
		public void DetectMarkOnlyImages_StopDetectMark(IntPtr iAutoAdjustLib, IntPtr phDetectMarkOnlyImages)
		{
			iiaaadjDetectMarkOnlyImages_StopDetectMark(iAutoAdjustLib, phDetectMarkOnlyImages);
		}

		/// <summary>
		/// Forwarded as is. This is separate from ReleaseDetectMarkOnlyImages, which takes the same
		/// handle.
		/// </summary>
		public void DetectMarkOnlyImages_Finalize(IntPtr iAutoAdjustLib, IntPtr phDetectMarkOnlyImages)
		{
			iiaaadjDetectMarkOnlyImages_Finalize(iAutoAdjustLib, phDetectMarkOnlyImages);
		}

		/// <summary>
		/// Returns the initial marker-info handle unchanged.
		/// </summary>
		public IntPtr DetectMarkOnlyImages_GetInitialMarkerInfo(IntPtr iAutoAdjustLib, IntPtr phDetectMarkOnlyImages)
		{
			return iiaaadjDetectMarkOnlyImages_GetInitialMarkerInfo(iAutoAdjustLib, phDetectMarkOnlyImages);
		}

		/// <summary>
		/// Returns the initial image handle unchanged, with no check for IntPtr.Zero.
		/// </summary>
		public IntPtr DetectMarkOnlyImages_GetInitialImage(IntPtr iAutoAdjustLib, IntPtr phDetectMarkOnlyImages)
		{
			return iiaaadjDetectMarkOnlyImages_GetInitialImage(iAutoAdjustLib, phDetectMarkOnlyImages);
		}

		/// <summary>
		/// Returns an int count that pairs with the uint idx of
		/// DetectMarkOnlyImages_GetInitialMarker, so loop indices need a cast from int to uint.
		/// </summary>
		public int DetectMarkOnlyImages_GetInitialMarkerNum(IntPtr iAutoAdjustLib, IntPtr phDetectMarkOnlyImages)
		{
			return iiaaadjDetectMarkOnlyImages_GetInitialMarkerNum(iAutoAdjustLib, phDetectMarkOnlyImages);
		}

		/// <summary>
		/// Writes the selected initial marker into the caller's marker through ref. idx is
		/// forwarded without a range check against the count.
		/// </summary>
		public void DetectMarkOnlyImages_GetInitialMarker(IntPtr iAutoAdjustLib, IntPtr phDetectMarkOnlyImages, uint idx, ref RmiaPosition2D marker)
		{
			iiaaadjDetectMarkOnlyImages_GetInitialMarker(iAutoAdjustLib, phDetectMarkOnlyImages, idx, ref marker);
		}

		/// <summary>
		/// Returns the recalibration marker-info handle unchanged.
		/// </summary>
		public IntPtr DetectMarkOnlyImages_GetRecalibMarkerInfo(IntPtr iAutoAdjustLib, IntPtr phDetectMarkOnlyImages)
		{
			return iiaaadjDetectMarkOnlyImages_GetRecalibMarkerInfo(iAutoAdjustLib, phDetectMarkOnlyImages);
		}

		/// <summary>
		/// An int count for use with the uint-indexed DetectMarkOnlyImages_GetRecalibMarker.
		/// </summary>
		public int DetectMarkOnlyImages_GetRecalibMarkerNum(IntPtr iAutoAdjustLib, IntPtr phDetectMarkOnlyImages)
		{
			return iiaaadjDetectMarkOnlyImages_GetRecalibMarkerNum(iAutoAdjustLib, phDetectMarkOnlyImages);
		}

		/// <summary>
		/// The callee fills the caller's marker through ref. No bounds check on idx happens in this
		/// wrapper.
		/// </summary>
		public void DetectMarkOnlyImages_GetRecalibMarker(IntPtr iAutoAdjustLib, IntPtr phDetectMarkOnlyImages, uint idx, ref RmiaPosition2D marker)
		{
			iiaaadjDetectMarkOnlyImages_GetRecalibMarker(iAutoAdjustLib, phDetectMarkOnlyImages, idx, ref marker);
		}

		/// <summary>
		/// Returns the recalibration image handle exactly as received.
		/// </summary>
		public IntPtr DetectMarkOnlyImages_GetRecalibImage(IntPtr iAutoAdjustLib, IntPtr phDetectMarkOnlyImages)
		{
			return iiaaadjDetectMarkOnlyImages_GetRecalibImage(iAutoAdjustLib, phDetectMarkOnlyImages);
		}

		/// <summary>
		/// Returns the handle for the LED detector. It is passed as phDetectMarkLed to the
		/// DetectMarkLed_ methods and finally to ReleaseDetectMarkLed.
		/// </summary>
		public IntPtr CreateDetectMarkLed(IntPtr iAutoAdjustLib)
		{
			return iiaaadjCreateDetectMarkLed(iAutoAdjustLib);
		}

		/// <summary>
		/// As with the other Release wrappers, the caller's IntPtr is not cleared by this call.
		/// </summary>
		public void ReleaseDetectMarkLed(IntPtr iAutoAdjustLib, IntPtr phDetectMarkLed)
		{
			iiaaadjReleaseDetectMarkLed(iAutoAdjustLib, phDetectMarkLed);
		}

		/// <summary>
		/// Forwards initialization for the LED detector handle.
		/// </summary>
		public void DetectMarkLed_Initialize(IntPtr iAutoAdjustLib, IntPtr phDetectMarkLed)
		{
			iiaaadjDetectMarkLed_Initialize(iAutoAdjustLib, phDetectMarkLed);
		}

		/// <summary>
		/// Differs from the image-only SetParams by an extra handle, phILedHub. All four values,
		/// including the work-directory string, are forwarded unchecked.
		/// </summary>
		public void DetectMarkLed_SetParams(IntPtr iAutoAdjustLib, IntPtr phDetectMarkLed, IntPtr phIDectMarkParam, IntPtr phILedHub, string pszWorkDir)
		{
			iiaaadjDetectMarkLed_SetParams(iAutoAdjustLib, phDetectMarkLed, phIDectMarkParam, phILedHub, pszWorkDir);
		}

		/// <summary>
		/// Starts the initial LED detection run, with no return value.
		/// </summary>
		public void DetectMarkLed_StartInitialDetectMarkLed(IntPtr iAutoAdjustLib, IntPtr phDetectMarkLed)
		{
			iiaaadjDetectMarkLed_StartInitialDetectMarkLed(iAutoAdjustLib, phDetectMarkLed);
		}

		/// <summary>
		/// The array and its length travel as separate arguments, and dwNum is not compared with
		/// phLedMark.Length here. The caller keeps them in agreement, for example a 5-element array
		/// with dwNum 5.
		/// </summary>
		public void DetectMarkLed_StartRecalibDetectMarkLed(IntPtr iAutoAdjustLib, IntPtr phDetectMarkLed, RmiaLedMark[] phLedMark, uint dwNum)
		{
			iiaaadjDetectMarkLed_StartRecalibDetectMarkLed(iAutoAdjustLib, phDetectMarkLed, phLedMark, dwNum);
		}

		/// <summary>
		/// Returns the raw int status of the LED detector for the caller to interpret.
		/// </summary>
		public int DetectMarkLed_GetDetectMarkLedStatus(IntPtr iAutoAdjustLib, IntPtr phDetectMarkLed)
		{
			return iiaaadjDetectMarkLed_GetDetectMarkLedStatus(iAutoAdjustLib, phDetectMarkLed);
		}

		/// <summary>
		/// Forwards the stop request for the LED detector.
		/// </summary>
		public void DetectMarkLed_StopDetectMarkLed(IntPtr iAutoAdjustLib, IntPtr phDetectMarkLed)
		{
			iiaaadjDetectMarkLed_StopDetectMarkLed(iAutoAdjustLib, phDetectMarkLed);
		}

		/// <summary>
		/// Forwarded finalize call. Releasing the handle is a separate step through
		/// ReleaseDetectMarkLed.
		/// </summary>
		public void DetectMarkLed_Finalize(IntPtr iAutoAdjustLib, IntPtr phDetectMarkLed)
		{
			iiaaadjDetectMarkLed_Finalize(iAutoAdjustLib, phDetectMarkLed);
		}

		/// <summary>
		/// This getter returns the plain marker-info handle. The next one returns the LED
		/// marker-info handle, so the two are distinct results.
		/// </summary>
		public IntPtr DetectMarkLed_GetInitialMarkerInfo(IntPtr iAutoAdjustLib, IntPtr phDetectMarkLed)
		{
			return iiaaadjDetectMarkLed_GetInitialMarkerInfo(iAutoAdjustLib, phDetectMarkLed);
		}

		/// <summary>
		/// Returns the initial LED marker-info handle unchanged.
		/// </summary>
		public IntPtr DetectMarkLed_GetInitialLedMarkerInfo(IntPtr iAutoAdjustLib, IntPtr phDetectMarkLed)
		{
			return iiaaadjDetectMarkLed_GetInitialLedMarkerInfo(iAutoAdjustLib, phDetectMarkLed);
		}

		/// <summary>
		/// The handle parameter is named phDetectMark here but receives the LED detector handle
		/// like its neighbours. The count is int, while the matching getter takes a uint idx.
		/// </summary>
		public int DetectMarkLed_GetInitialLedMarkerNum(IntPtr iAutoAdjustLib, IntPtr phDetectMark)
		{
			return iiaaadjDetectMarkLed_GetInitialLedMarkerNum(iAutoAdjustLib, phDetectMark);
		}

		/// <summary>
		/// Fills the caller's RmiaLedMark through ref for the given index.
		/// </summary>
		public void DetectMarkLed_GetInitialLedMarker(IntPtr iAutoAdjustLib, IntPtr phDetectMark, uint idx, ref RmiaLedMark marker)
		{
			iiaaadjDetectMarkLed_GetInitialLedMarker(iAutoAdjustLib, phDetectMark, idx, ref marker);
		}

		/// <summary>
		/// Returns the recalibration marker-info handle of the LED detector unchanged.
		/// </summary>
		public IntPtr DetectMarkLed_GetRecalibMarkerInfo(IntPtr iAutoAdjustLib, IntPtr phDetectMarkLed)
		{
			return iiaaadjDetectMarkLed_GetRecalibMarkerInfo(iAutoAdjustLib, phDetectMarkLed);
		}

		/// <summary>
		/// Returns the recalibration LED marker-info handle unchanged.
		/// </summary>
		public IntPtr DetectMarkLed_GetRecalibLedMarkerInfo(IntPtr iAutoAdjustLib, IntPtr phDetectMarkLed)
		{
			return iiaaadjDetectMarkLed_GetRecalibLedMarkerInfo(iAutoAdjustLib, phDetectMarkLed);
		}

		/// <summary>
		/// An int count to pair with the uint idx of DetectMarkLed_GetRecalibLedMarker.
		/// </summary>
		public int DetectMarkLed_GetRecalibLedMarkerNum(IntPtr iAutoAdjustLib, IntPtr phDetectMark)
		{
			return iiaaadjDetectMarkLed_GetRecalibLedMarkerNum(iAutoAdjustLib, phDetectMark);
		}

		/// <summary>
		/// Writes the chosen recalibration LED marker into the caller's variable through ref.
		/// </summary>
		public void DetectMarkLed_GetRecalibLedMarker(IntPtr iAutoAdjustLib, IntPtr phDetectMark, uint idx, ref RmiaLedMark marker)
		{
			iiaaadjDetectMarkLed_GetRecalibLedMarker(iAutoAdjustLib, phDetectMark, idx, ref marker);
		}

		/// <summary>
		/// Returns a handle for the image-only LED detector, used as the first handle argument of
		/// every DetectMarkLedOnlyImages_ method.
		/// </summary>
		public IntPtr CreateDetectMarkLedOnlyImages(IntPtr iAutoAdjustLib)
		{
			return iiaaadjCreateDetectMarkLedOnlyImages(iAutoAdjustLib);
		}

		/// <summary>
		/// The caller's handle variable keeps its value after release.
		/// </summary>
		public void ReleaseDetectMarkLedOnlyImages(IntPtr iAutoAdjustLib, IntPtr phDetectMarkLedOnlyImages)
		{
			iiaaadjReleaseDetectMarkLedOnlyImages(iAutoAdjustLib, phDetectMarkLedOnlyImages);
		}

		/// <summary>
		/// Forwards initialization for the image-only LED detector.
		/// </summary>
		public void DetectMarkLedOnlyImages_Initialize(IntPtr iAutoAdjustLib, IntPtr phDetectMarkLedOnlyImages)
		{
			iiaaadjDetectMarkLedOnlyImages_Initialize(iAutoAdjustLib, phDetectMarkLedOnlyImages);
		}

		/// <summary>
		/// Takes no LED hub handle, unlike DetectMarkLed_SetParams. Only the parameter handle and
		/// the work directory are forwarded.
		/// </summary>
		public void DetectMarkLedOnlyImages_SetParams(IntPtr iAutoAdjustLib, IntPtr phDetectMarkLedOnlyImages, IntPtr phIDectMarkParam, string pszWorkDir)
		{
			iiaaadjDetectMarkLedOnlyImages_SetParams(iAutoAdjustLib, phDetectMarkLedOnlyImages, phIDectMarkParam, pszWorkDir);
		}

		/// <summary>
		/// Starts the initial run of the image-only LED detector, with no return value.
		/// </summary>
		public void DetectMarkLedOnlyImages_StartInitialDetectMarkLed(IntPtr iAutoAdjustLib, IntPtr phDetectMarkLedOnlyImages)
		{
			iiaaadjDetectMarkLedOnlyImages_StartInitialDetectMarkLed(iAutoAdjustLib, phDetectMarkLedOnlyImages);
		}

		/// <summary>
		/// As in the LED detector variant, dwNum is forwarded without being checked against the
		/// array length.
		/// </summary>
		public void DetectMarkLedOnlyImages_StartRecalibDetectMarkLed(IntPtr iAutoAdjustLib, IntPtr phDetectMarkLedOnlyImages, RmiaLedMark[] phLedMark, uint dwNum)
		{
			iiaaadjDetectMarkLedOnlyImages_StartRecalibDetectMarkLed(iAutoAdjustLib, phDetectMarkLedOnlyImages, phLedMark, dwNum);
		}

		/// <summary>
		/// Adds lLedPinIdx, an int, between the image type and the frame handle compared with the
		/// non-LED image sender. The order here must match the callee's order.
		/// </summary>
		public void DetectMarkLedOnlyImages_SendCaptureImage(IntPtr iAutoAdjustLib, IntPtr phDetectMarkOnlyImages, uint dwImgType, int lLedPinIdx, IntPtr phIVideoFrame)
		{
			iiaaadjDetectMarkLedOnlyImages_SendCaptureImage(iAutoAdjustLib, phDetectMarkOnlyImages, dwImgType, lLedPinIdx, phIVideoFrame);
		}

		/// <summary>
		/// Returns the raw int status of the image-only LED detector.
		/// </summary>
		public int DetectMarkLedOnlyImages_GetDetectMarkLedStatus(IntPtr iAutoAdjustLib, IntPtr phDetectMarkLedOnlyImages)
		{
			return iiaaadjDetectMarkLedOnlyImages_GetDetectMarkLedStatus(iAutoAdjustLib, phDetectMarkLedOnlyImages);
		}

		/// <summary>
		/// Forwards the stop request.
		/// </summary>
		public void DetectMarkLedOnlyImages_StopDetectMarkLed(IntPtr iAutoAdjustLib, IntPtr phDetectMarkLedOnlyImages)
		{
			iiaaadjDetectMarkLedOnlyImages_StopDetectMarkLed(iAutoAdjustLib, phDetectMarkLedOnlyImages);
		}

		/// <summary>
		/// Forwards the finalize call. Release is done separately.
		/// </summary>
		public void DetectMarkLedOnlyImages_Finalize(IntPtr iAutoAdjustLib, IntPtr phDetectMarkLedOnlyImages)
		{
			iiaaadjDetectMarkLedOnlyImages_Finalize(iAutoAdjustLib, phDetectMarkLedOnlyImages);
		}

		/// <summary>
		/// Returns the initial marker-info handle.
		/// </summary>
		public IntPtr DetectMarkLedOnlyImages_GetInitialMarkerInfo(IntPtr iAutoAdjustLib, IntPtr phDetectMarkLedOnlyImages)
		{
			return iiaaadjDetectMarkLedOnlyImages_GetInitialMarkerInfo(iAutoAdjustLib, phDetectMarkLedOnlyImages);
		}

		/// <summary>
		/// Returns the initial LED marker-info handle.
		/// </summary>
		public IntPtr DetectMarkLedOnlyImages_GetInitialLedMarkerInfo(IntPtr iAutoAdjustLib, IntPtr phDetectMarkLedOnlyImages)
		{
			return iiaaadjDetectMarkLedOnlyImages_GetInitialLedMarkerInfo(iAutoAdjustLib, phDetectMarkLedOnlyImages);
		}

		/// <summary>
		/// An int count paired with the uint-indexed getter below.
		/// </summary>
		public int DetectMarkLedOnlyImages_GetInitialLedMarkerNum(IntPtr iAutoAdjustLib, IntPtr phDetectMark)
		{
			return iiaaadjDetectMarkLedOnlyImages_GetInitialLedMarkerNum(iAutoAdjustLib, phDetectMark);
		}

		/// <summary>
		/// Fills the caller's RmiaLedMark through ref.
		/// </summary>
		public void DetectMarkLedOnlyImages_GetInitialLedMarker(IntPtr iAutoAdjustLib, IntPtr phDetectMark, uint idx, ref RmiaLedMark marker)
		{
			iiaaadjDetectMarkLedOnlyImages_GetInitialLedMarker(iAutoAdjustLib, phDetectMark, idx, ref marker);
		}

		/// <summary>
		/// Returns the recalibration marker-info handle.
		/// </summary>
		public IntPtr DetectMarkLedOnlyImages_GetRecalibMarkerInfo(IntPtr iAutoAdjustLib, IntPtr phDetectMarkLedOnlyImages)
		{
			return iiaaadjDetectMarkLedOnlyImages_GetRecalibMarkerInfo(iAutoAdjustLib, phDetectMarkLedOnlyImages);
		}

		/// <summary>
		/// Returns the recalibration LED marker-info handle.
		/// </summary>
		public IntPtr DetectMarkLedOnlyImages_GetRecalibLedMarkerInfo(IntPtr iAutoAdjustLib, IntPtr phDetectMarkLedOnlyImages)
		{
			return iiaaadjDetectMarkLedOnlyImages_GetRecalibLedMarkerInfo(iAutoAdjustLib, phDetectMarkLedOnlyImages);
		}

		/// <summary>
		/// An int count for the uint-indexed recalibration LED marker getter.
		/// </summary>
		public int DetectMarkLedOnlyImages_GetRecalibLedMarkerNum(IntPtr iAutoAdjustLib, IntPtr phDetectMark)
		{
			return iiaaadjDetectMarkLedOnlyImages_GetRecalibLedMarkerNum(iAutoAdjustLib, phDetectMark);
		}

		/// <summary>
		/// Writes the chosen entry into the caller's marker through ref.
		/// </summary>
		public void DetectMarkLedOnlyImages_GetRecalibLedMarker(IntPtr iAutoAdjustLib, IntPtr phDetectMark, uint idx, ref RmiaLedMark marker)
		{
			iiaaadjDetectMarkLedOnlyImages_GetRecalibLedMarker(iAutoAdjustLib, phDetectMark, idx, ref marker);
		}

		/// <summary>
		/// Returns the auto-calibration handle that the RmiaGeoAutoCalib_ methods take as
		/// iIRmiaGeoAutoCalib and that ReleaseRmiaGeoAutoCalib frees.
		/// </summary>
		public IntPtr CreateRmiaGeoAutoCalib(IntPtr iAutoAdjustLib)
		{
			return iiaaadjCreateRmiaGeoAutoCalib(iAutoAdjustLib);
		}

		/// <summary>
		/// Both start methods take the same correction-parameter handle and return nothing, so
		/// completion is observed through RmiaGeoAutoCalib_GetStatus.
		/// </summary>
		public void RmiaGeoAutoCalib_StartAutoCalibInitial(IntPtr iAutoAdjustLib, IntPtr iIRmiaGeoAutoCalib, IntPtr iIRmiaGeoCorrectParam)
		{
			iiaaadjRmiaGeoAutoCalib_StartAutoCalibInitial(iAutoAdjustLib, iIRmiaGeoAutoCalib, iIRmiaGeoCorrectParam);
		}

		public void RmiaGeoAutoCalib_StartAutoCalibRecalib(IntPtr iAutoAdjustLib, IntPtr iIRmiaGeoAutoCalib, IntPtr iIRmiaGeoCorrectParam)
		{
			iiaaadjRmiaGeoAutoCalib_StartAutoCalibRecalib(iAutoAdjustLib, iIRmiaGeoAutoCalib, iIRmiaGeoCorrectParam);
		}

		/// <summary>
		/// Returns the raw int status unchanged.
		/// </summary>
		public int RmiaGeoAutoCalib_GetStatus(IntPtr iAutoAdjustLib, IntPtr iIRmiaGeoAutoCalib)
		{
			return iiaaadjRmiaGeoAutoCalib_GetStatus(iAutoAdjustLib, iIRmiaGeoAutoCalib);
		}

		public void RmiaGeoAutoCalib_Stop(IntPtr iAutoAdjustLib, IntPtr iIRmiaGeoAutoCalib)
		{
			iiaaadjRmiaGeoAutoCalib_Stop(iAutoAdjustLib, iIRmiaGeoAutoCalib);
		}

		/// <summary>
		/// Both the count and the index of RmiaGeoAutoCalib_GetInitialPJResult are int, so no cast
		/// is needed. A count of 2 gives indices 0 and 1.
		/// </summary>
		public int RmiaGeoAutoCalib_GetInitialResultNum(IntPtr iAutoAdjustLib, IntPtr iIRmiaGeoAutoCalib)
		{
			return iiaaadjRmiaGeoAutoCalib_GetInitialResultNum(iAutoAdjustLib, iIRmiaGeoAutoCalib);
		}

		public int RmiaGeoAutoCalib_GetRecalibResultNum(IntPtr iAutoAdjustLib, IntPtr iIRmiaGeoAutoCalib)
		{
			return iiaaadjRmiaGeoAutoCalib_GetRecalibResultNum(iAutoAdjustLib, iIRmiaGeoAutoCalib);
		}

		/// <summary>
		/// Returns the per-index result handle unchanged. index is not range-checked here.
		/// </summary>
		public IntPtr RmiaGeoAutoCalib_GetInitialPJResult(IntPtr iAutoAdjustLib, IntPtr iIRmiaGeoAutoCalib, int index)
		{
			return iiaaadjRmiaGeoAutoCalib_GetInitialPJResult(iAutoAdjustLib, iIRmiaGeoAutoCalib, index);
		}

		/// <summary>
		/// Returns the overall initial result handle, with no index involved.
		/// </summary>
		public IntPtr RmiaGeoAutoCalib_GetInitialResult(IntPtr iAutoAdjustLib, IntPtr iIRmiaGeoAutoCalib)
		{
			return iiaaadjRmiaGeoAutoCalib_GetInitialResult(iAutoAdjustLib, iIRmiaGeoAutoCalib);
		}

		/// <summary>
		/// Per-index recalibration result. Index 0 up to RmiaGeoAutoCalib_GetRecalibResultNum minus
		/// one matches the int types directly.
		/// </summary>
		public IntPtr RmiaGeoAutoCalib_GetRecalibPjResult(IntPtr iAutoAdjustLib, IntPtr iIRmiaGeoAutoCalib, int index)
		{
			return iiaaadjRmiaGeoAutoCalib_GetRecalibPjResult(iAutoAdjustLib, iIRmiaGeoAutoCalib, index);
		}

		/// <summary>
		/// A second per-index recalibration getter alongside RmiaGeoAutoCalib_GetRecalibPjResult.
		/// Both take the same int index and return a handle unchanged.
		/// </summary>
		public IntPtr RmiaGeoAutoCalib_GetRecalibPTLPjResult(IntPtr iAutoAdjustLib, IntPtr iIRmiaGeoAutoCalib, int index)
		{
			return iiaaadjRmiaGeoAutoCalib_GetRecalibPTLPjResult(iAutoAdjustLib, iIRmiaGeoAutoCalib, index);
		}

		public IntPtr RmiaGeoAutoCalib_GetRecalibResult(IntPtr iAutoAdjustLib, IntPtr iIRmiaGeoAutoCalib)
		{
			return iiaaadjRmiaGeoAutoCalib_GetRecalibResult(iAutoAdjustLib, iIRmiaGeoAutoCalib);
		}

		public void ReleaseRmiaGeoAutoCalib(IntPtr iAutoAdjustLib, IntPtr iIRmiaGeoAutoCalib)
		{
			iiaaadjReleaseRmiaGeoAutoCalib(iAutoAdjustLib, iIRmiaGeoAutoCalib);
		}

		/// <summary>
		/// Returns a handle for a marker list. Callers set a name through Initialize, then add,
		/// count, fetch and serialize markers with the RmiaMarkerInfo_ methods, and free it with
		/// ReleaseRmiaMarkerInfo.
		/// </summary>
		public IntPtr CreateRmiaMarkerInfo(IntPtr iAutoAdjustLib)
		{
			return iiaaadjCreateRmiaMarkerInfo(iAutoAdjustLib);
		}

		public void ReleaseRmiaMarkerInfo(IntPtr iAutoAdjustLib, IntPtr phRmiaMarkerInfo)
		{
			iiaaadjReleaseRmiaMarkerInfo(iAutoAdjustLib, phRmiaMarkerInfo);
		}

		public void RmiaMarkerInfo_Initialize(IntPtr iAutoAdjustLib, IntPtr phRmiaMarkerInfo, string pszName)
		{
			iiaaadjRmiaMarkerInfo_Initialize(iAutoAdjustLib, phRmiaMarkerInfo, pszName);
		}

		/// <summary>
		/// The same StringBuilder instance is forwarded, so whatever the callee writes into it is
		/// what the caller reads afterwards.
		/// </summary>
		public void RmiaMarkerInfo_GetNameInfo(IntPtr iAutoAdjustLib, IntPtr phRmiaMarkerInfo, StringBuilder pszName)
		{
			iiaaadjRmiaMarkerInfo_GetNameInfo(iAutoAdjustLib, phRmiaMarkerInfo, pszName);
		}

		/// <summary>
		/// The marker is passed by value, not by ref. Changing the caller's variable after this
		/// call has no effect on what was passed.
		/// </summary>
		public void RmiaMarkerInfo_AddMarker(IntPtr iAutoAdjustLib, IntPtr phRmiaMarkerInfo, RmiaPosition2D structMarker)
		{
			iiaaadjRmiaMarkerInfo_AddMarker(iAutoAdjustLib, phRmiaMarkerInfo, structMarker);
		}

		/// <summary>
		/// The count comes back through a ref uint, which matches the uint dwIdx of
		/// RmiaMarkerInfo_GetMarker. A loop from 0 while below the count needs no cast and runs no
		/// times when the count is 0.
		/// </summary>
		public void RmiaMarkerInfo_GetMarkerNum(IntPtr iAutoAdjustLib, IntPtr phRmiaMarkerInfo, ref uint pdwMarkerNum)
		{
			iiaaadjRmiaMarkerInfo_GetMarkerNum(iAutoAdjustLib, phRmiaMarkerInfo, ref pdwMarkerNum);
		}

		public void RmiaMarkerInfo_GetMarker(IntPtr iAutoAdjustLib, IntPtr phRmiaMarkerInfo, uint dwIdx, ref RmiaPosition2D structMarker)
		{
			iiaaadjRmiaMarkerInfo_GetMarker(iAutoAdjustLib, phRmiaMarkerInfo, dwIdx, ref structMarker);
		}

		/// <summary>
		/// Takes the data as a string together with a separate size, and both are forwarded
		/// untouched.
		/// </summary>
		public void RmiaMarkerInfo_DeSerialize(IntPtr iAutoAdjustLib, IntPtr phRmiaMarkerInfo, string pbFileData, uint dwDataSize)
		{
			iiaaadjRmiaMarkerInfo_DeSerialize(iAutoAdjustLib, phRmiaMarkerInfo, pbFileData, dwDataSize);
		}

		/// <summary>
		/// pbFileData is the buffer and dwDataSize the capacity handed to the callee. pdwWriteSize
		/// comes back by ref for the callee to report its figure.
		/// </summary>
		public void RmiaMarkerInfo_Serialize(IntPtr iAutoAdjustLib, IntPtr phRmiaMarkerInfo, byte[] pbFileData, uint dwDataSize, ref uint pdwWriteSize)
		{
			iiaaadjRmiaMarkerInfo_Serialize(iAutoAdjustLib, phRmiaMarkerInfo, pbFileData, dwDataSize, ref pdwWriteSize);
		}

		public void RmiaMarkerInfo_Finalize(IntPtr iAutoAdjustLib, IntPtr phRmiaMarkerInfo)
		{
			iiaaadjRmiaMarkerInfo_Finalize(iAutoAdjustLib, phRmiaMarkerInfo);
		}

		/// <summary>
		/// Same lifecycle as the marker list, but entries are RmiaLedMark values.
		/// </summary>
		public IntPtr CreateRmiaLedMarkerInfo(IntPtr iAutoAdjustLib)
		{
			return iiaaadjCreateRmiaLedMarkerInfo(iAutoAdjustLib);
		}

		public void ReleaseRmiaLedMarkerInfo(IntPtr iAutoAdjustLib, IntPtr phRmiaLedMarkerInfo)
		{
			iiaaadjReleaseRmiaLedMarkerInfo(iAutoAdjustLib, phRmiaLedMarkerInfo);
		}

		public void RmiaLedMarkerInfo_Initialize(IntPtr iAutoAdjustLib, IntPtr phRmiaLedMarkerInfo, string pszName)
		{
			iiaaadjRmiaLedMarkerInfo_Initialize(iAutoAdjustLib, phRmiaLedMarkerInfo, pszName);
		}

		/// <summary>
		/// The caller's StringBuilder is forwarded as is, for the callee to write the name into.
		/// </summary>
		public void RmiaLedMarkerInfo_GetNameInfo(IntPtr iAutoAdjustLib, IntPtr phRmiaLedMarkerInfo, StringBuilder pszName)
		{
			iiaaadjRmiaLedMarkerInfo_GetNameInfo(iAutoAdjustLib, phRmiaLedMarkerInfo, pszName);
		}

		public void RmiaLedMarkerInfo_AddMarker(IntPtr iAutoAdjustLib, IntPtr phRmiaLedMarkerInfo, RmiaLedMark structMarker)
		{
			iiaaadjRmiaLedMarkerInfo_AddMarker(iAutoAdjustLib, phRmiaLedMarkerInfo, structMarker);
		}

		/// <summary>
		/// As with the plain marker list, the ref uint count pairs with the uint index of the
		/// getter below.
		/// </summary>
		public void RmiaLedMarkerInfo_GetMarkerNum(IntPtr iAutoAdjustLib, IntPtr phRmiaLedMarkerInfo, ref uint pdwMarkerNum)
		{
			iiaaadjRmiaLedMarkerInfo_GetMarkerNum(iAutoAdjustLib, phRmiaLedMarkerInfo, ref pdwMarkerNum);
		}

		public void RmiaLedMarkerInfo_GetMarker(IntPtr iAutoAdjustLib, IntPtr phRmiaLedMarkerInfo, uint dwIdx, ref RmiaLedMark structMarker)
		{
			iiaaadjRmiaLedMarkerInfo_GetMarker(iAutoAdjustLib, phRmiaLedMarkerInfo, dwIdx, ref structMarker);
		}

		/// <summary>
		/// String input with a separate size, forwarded without checks.
		/// </summary>
		public void RmiaLedMarkerInfo_DeSerialize(IntPtr iAutoAdjustLib, IntPtr phRmiaLedMarkerInfo, string pbFileData, uint dwDataSize)
		{
			iiaaadjRmiaLedMarkerInfo_DeSerialize(iAutoAdjustLib, phRmiaLedMarkerInfo, pbFileData, dwDataSize);
		}

		/// <summary>
		/// Buffer, capacity and write-size ref are passed in the same order as
		/// RmiaMarkerInfo_Serialize.
		/// </summary>
		public void RmiaLedMarkerInfo_Serialize(IntPtr iAutoAdjustLib, IntPtr phRmiaLedMarkerInfo, byte[] pbFileData, uint dwDataSize, ref uint pdwWriteSize)
		{
			iiaaadjRmiaLedMarkerInfo_Serialize(iAutoAdjustLib, phRmiaLedMarkerInfo, pbFileData, dwDataSize, ref pdwWriteSize);
		}

		public void RmiaLedMarkerInfo_Finalize(IntPtr iAutoAdjustLib, IntPtr phRmiaLedMarkerInfo)
		{
			iiaaadjRmiaLedMarkerInfo_Finalize(iAutoAdjustLib, phRmiaLedMarkerInfo);
		}

		/// <summary>
		/// Returns a calibration info handle that holds the basic info plus indexed camera and
		/// projector data.
		/// </summary>
		public IntPtr CreateRmiaGeoAutoCalibInfo(IntPtr iAutoAdjustLib)
		{
			return iiaaadjCreateRmiaGeoAutoCalibInfo(iAutoAdjustLib);
		}

		public void ReleaseRmiaGeoAutoCalibInfo(IntPtr iAutoAdjustLib, IntPtr phRmiaGeoAutoCalibInfo)
		{
			iiaaadjReleaseRmiaGeoAutoCalibInfo(iAutoAdjustLib, phRmiaGeoAutoCalibInfo);
		}

		public void RmiaGeoAutoCalibInfo_Initialize(IntPtr iAutoAdjustLib, IntPtr phRmiaGeoAutoCalibInfo, string pszName)
		{
			iiaaadjRmiaGeoAutoCalibInfo_Initialize(iAutoAdjustLib, phRmiaGeoAutoCalibInfo, pszName);
		}

		public void RmiaGeoAutoCalibInfo_GetNameInfo(IntPtr iAutoAdjustLib, IntPtr phRmiaGeoAutoCalibInfo, StringBuilder pszName)
		{
			iiaaadjRmiaGeoAutoCalibInfo_GetNameInfo(iAutoAdjustLib, phRmiaGeoAutoCalibInfo, pszName);
		}

		/// <summary>
		/// The setters take their struct argument by value and the getters by ref, so a get writes
		/// into the caller's variable.
		/// </summary>
		public void RmiaGeoAutoCalibInfo_SetACBasicInfo(IntPtr iAutoAdjustLib, IntPtr phRmiaGeoAutoCalibInfo, RmiaACBasicInfo structBasicInfo)
		{
			iiaaadjRmiaGeoAutoCalibInfo_SetACBasicInfo(iAutoAdjustLib, phRmiaGeoAutoCalibInfo, structBasicInfo);
		}

		public void RmiaGeoAutoCalibInfo_GetACBasicInfo(IntPtr iAutoAdjustLib, IntPtr phRmiaGeoAutoCalibInfo, ref RmiaACBasicInfo structBasicInfo)
		{
			iiaaadjRmiaGeoAutoCalibInfo_GetACBasicInfo(iAutoAdjustLib, phRmiaGeoAutoCalibInfo, ref structBasicInfo);
		}

		/// <summary>
		/// Camera and projector entries are addressed by an int index, passed through without a
		/// range check.
		/// </summary>
		public void RmiaGeoAutoCalibInfo_SetACCameraData(IntPtr iAutoAdjustLib, IntPtr phRmiaGeoAutoCalibInfo, int idx, RmiaACCameraData structCameraData)
		{
			iiaaadjRmiaGeoAutoCalibInfo_SetACCameraData(iAutoAdjustLib, phRmiaGeoAutoCalibInfo, idx, structCameraData);
		}

		public void RmiaGeoAutoCalibInfo_GetACCameraData(IntPtr iAutoAdjustLib, IntPtr phRmiaGeoAutoCalibInfo, int icamIdx, ref RmiaACCameraData structCameraData)
		{
			iiaaadjRmiaGeoAutoCalibInfo_GetACCameraData(iAutoAdjustLib, phRmiaGeoAutoCalibInfo, icamIdx, ref structCameraData);
		}

		public void RmiaGeoAutoCalibInfo_SetACProjectorData(IntPtr iAutoAdjustLib, IntPtr phRmiaGeoAutoCalibInfo, int idx, RmiaACProjectorData structBasicInfo)
		{
			iiaaadjRmiaGeoAutoCalibInfo_SetACProjectorData(iAutoAdjustLib, phRmiaGeoAutoCalibInfo, idx, structBasicInfo);
		}

		public void RmiaGeoAutoCalibInfo_GetACProjectorData(IntPtr iAutoAdjustLib, IntPtr phRmiaGeoAutoCalibInfo, int ipjIdx, ref RmiaACProjectorData structProjectorData)
		{
			iiaaadjRmiaGeoAutoCalibInfo_GetACProjectorData(iAutoAdjustLib, phRmiaGeoAutoCalibInfo, ipjIdx, ref structProjectorData);
		}

		/// <summary>
		/// Same string-plus-size input form as the other DeSerialize wrappers.
		/// </summary>
		public void RmiaGeoAutoCalibInfo_DeSerialize(IntPtr iAutoAdjustLib, IntPtr phRmiaGeoAutoCalibInfo, string pbFileData, uint dwDataSize)
		{
			iiaaadjRmiaGeoAutoCalibInfo_DeSerialize(iAutoAdjustLib, phRmiaGeoAutoCalibInfo, pbFileData, dwDataSize);
		}

		/// <summary>
		/// Same buffer, capacity and written-size pattern as the other Serialize wrappers.
		/// </summary>
		public void RmiaGeoAutoCalibInfo_Serialize(IntPtr iAutoAdjustLib, IntPtr phRmiaGeoAutoCalibInfo, byte[] pbFileData, uint dwDataSize, ref uint pdwWriteSize)
		{
			iiaaadjRmiaGeoAutoCalibInfo_Serialize(iAutoAdjustLib, phRmiaGeoAutoCalibInfo, pbFileData, dwDataSize, ref pdwWriteSize);
		}

		public void RmiaGeoAutoCalibInfo_Finalize(IntPtr iAutoAdjustLib, IntPtr phRmiaGeoAutoCalibInfo)
		{
			iiaaadjRmiaGeoAutoCalibInfo_Finalize(iAutoAdjustLib, phRmiaGeoAutoCalibInfo);
		}

		/// <summary>
		/// Returns a calibration point table handle, freed with ReleaseRmiaCalibPointTable.
		/// </summary>
		public IntPtr CreateRmiaCalibPointTable(IntPtr iAutoAdjustLib)
		{
			return iiaaadjCreateRmiaCalibPointTable(iAutoAdjustLib);
		}

		public void ReleaseRmiaCalibPointTable(IntPtr iAutoAdjustLib, IntPtr phRmiaCalibPointTable)
		{
			iiaaadjReleaseRmiaCalibPointTable(iAutoAdjustLib, phRmiaCalibPointTable);
		}

		/// <summary>
		/// Unlike the other Initialize wrappers, this one also takes a camera ID and a projector ID
		/// before the name. All are forwarded in that order.
		/// </summary>
		public void RmiaCalibPointTable_Initialize(IntPtr iAutoAdjustLib, IntPtr phRmiaCalibPointTable, int CamID, int ProjectorID, string pszName)
		{
			iiaaadjRmiaCalibPointTable_Initialize(iAutoAdjustLib, phRmiaCalibPointTable, CamID, ProjectorID, pszName);
		}
	}
}
