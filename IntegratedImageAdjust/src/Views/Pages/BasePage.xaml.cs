/*
 * Routes undo and drag-handle messages from the WeakReferenceMessenger to virtual hooks that
 * derived pages override. Unless the runtime type is in ExcludedTypes, the page registers for
 * UndoHistory on Loaded and removes that registration on Unloaded. SimUIRegisterUndoAction and
 * SimUnUIregisterUndoAction add and remove both UndoHistory and SimHandleMessage on demand.
 * Incoming SimHandleMessage values are sorted by event type into OnHandleBeginDrag or
 * OnHandleEndDrag, and the other virtual members return permissive defaults.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Windows;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Messages;
using IIAController.Controller;
using LorviZa.Common;
using LorviZa.Models;
using LorviZa.Services;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Pages.MultiControl;
using Wpf.Ui.Controls;
using CommonEnum = LorviZa.Common.CommonEnum;

namespace LorviZa.Views.Pages
{
    public class BasePage : Wpf.Ui.Controls.UiPage
    {
        /// <summary>
        /// GetType() gives the runtime derived type, and HashSet.Contains matches exact types only,
        /// so a subclass of a listed page still gets the Loaded/Unloaded wiring. In the code here,
        /// listed pages receive undo and handle messages only through SimUIRegisterUndoAction.
        /// </summary>
        public BasePage()
        {
            // if  is object page dont loaded in event , contain undo
            if (!ExcludedTypes.Contains(GetType()))
            {
                this.Loaded += BasePage_Loaded;
                this.Unloaded += BasePage_UnLoaded;
            }
        }

        /// <summary>
        /// Ui for register undo action
        /// </summary>
        public void SimUIRegisterUndoAction()
        {
            // The IsRegistered checks are needed because the messenger throws on a second
            // registration of the same recipient and message type. With them, calling this again,
            // or after Loaded has already registered UndoHistory, leaves the existing
            // registrations in place.
            if(!WeakReferenceMessenger.Default.IsRegistered<UndoHistory>(this))
            {
                WeakReferenceMessenger.Default.Register<UndoHistory>(this, (recipient, message) =>
                {
                    this.OnUndoCallback(recipient, message);
                });
            }
            if (!WeakReferenceMessenger.Default.IsRegistered<SimHandleMessage>(this))
            {
                WeakReferenceMessenger.Default.Register<SimHandleMessage>(this, (recipient, message) =>
                {
                    this.OnHandleEnevt(recipient, message);
                });
            }
        }

        /// <summary>
        /// Only Down and Up events are handled, and any other event type is ignored. A null or
        /// empty objId means the message carries objIds instead, so the hooks receive either a
        /// single id string or that value through their object parameter.
        /// </summary>
        private void OnHandleEnevt(object recipient, SimHandleMessage message)
        {
            if(message.eventType == CommonEnum.EntityHandleEnevt.Down)
            {
                if (string.IsNullOrEmpty(message.objId))
                {
                    this.OnHandleBeginDrag(message.objIds, message.handleTool);
                }
                else
                {
                    this.OnHandleBeginDrag(message.objId, message.handleTool);
                }
            }
            if (message.eventType == CommonEnum.EntityHandleEnevt.Up)
            {
                if (string.IsNullOrEmpty(message.objId))
                {
                    this.OnHandleEndDrag(message.objIds, message.handleTool);
                }
                else
                {
                    this.OnHandleEndDrag(message.objId, message.handleTool);
                }
            }
        }

        /// <summary>
        /// UI Unregiser Undo action
        /// </summary>
        public void SimUnUIregisterUndoAction()
        {
            // Removes both registrations, including SimHandleMessage, which the Unloaded handler
            // does not remove.
            WeakReferenceMessenger.Default.Unregister<UndoHistory>(this);
            WeakReferenceMessenger.Default.Unregister<SimHandleMessage>(this);
        }

        /// <summary>
        /// Registers only UndoHistory, so drag-handle messages still need SimUIRegisterUndoAction.
        /// The guard skips registration when SimUIRegisterUndoAction has already added it, and it
        /// also covers Loaded firing again after Unloaded.
        /// </summary>
        private void BasePage_Loaded(object sender, RoutedEventArgs e)
        {
            if (!WeakReferenceMessenger.Default.IsRegistered<UndoHistory>(this))
            {
                WeakReferenceMessenger.Default.Register<UndoHistory>(this, (recipient, message) =>
                {
                        this.OnUndoCallback(recipient, message);
                });
            }
        }

        private void BasePage_UnLoaded(object sender, RoutedEventArgs e)
        {
            WeakReferenceMessenger.Default.Unregister<UndoHistory>(this);
        }

        /// <summary>
        /// Undo operation callback
        /// </summary>
        public virtual int OnUndoCallback(object recipient, UndoHistory message)
        {
            // The base ignores undo messages, and the messenger handler discards whatever value is
            // returned.
            return 0;
        }

        /// <summary>
        /// Check can be close
        /// </summary>
        /// <returns></returns>
        public virtual bool CheckCanbeClose()
        {
            // By default the page reports that it can close unconditionally.
            return true;
        }

        /// <summary>
        /// check can be update model date
        /// </summary>
        /// <returns></returns>
        public virtual bool UpdateShowData()
        {
            return true;
        }

        /// <summary>
        /// Pages in this set skip the automatic undo registration set up in the constructor.
        /// Because the field is static, it is filled before any instance constructor runs, so the
        /// lookup in BasePage() sees the full set.
        /// </summary>
        private static readonly HashSet<Type> ExcludedTypes = new HashSet<Type>
        {
            typeof(Pages.Object.Light.LightTransformPage),
            typeof(Pages.Object.Device.Camera.Camera3DTransformPage),
            typeof(Pages.Object.TransformPage),
            typeof(TransformExpandConePage),
            typeof(Pages.Object.Structure.TransformExpandCubePage),
            typeof(Pages.Object.Structure.TransformExpandCylinderPage),
            typeof(Pages.Object.Structure.TransformExpandDiagramPage),
            typeof(Pages.Object.Structure.TransformExpandHumanPage),
            typeof(TransformPage),
            typeof(Pages.Object.Structure.TransformExpandPlanePage),
            typeof(Pages.Object.Structure.TransformExpandPyramidPage),
            typeof(Pages.Object.Structure.TransformExpandScreenPage),
            typeof(Pages.Object.Structure.TransformExpandSpherePage),
            typeof(Pages.Object.Structure.TransformExpandTorusPage),
            typeof(Pages.Object.Device.FMP.MediaProcTransformPage),
            typeof(ContentAreaProjectorTransformPage),
            typeof(ContentAreaFMPTransformPage),
            typeof(Pages.Object.LedDisplay.LedDisplayTransformPage),
            typeof(MultiControlTransformPage),
        };

       
        /// <summary>
        /// Drag beginning
        /// </summary>
        public virtual void OnHandleBeginDrag(object objId, CommonEnum.EntityHandleTool toolType)
        {
            
        }

        /// <summary>
        /// Drag ending
        /// </summary>
        public virtual void OnHandleEndDrag(object objId, CommonEnum.EntityHandleTool toolType)
        {

        }
    }
}
