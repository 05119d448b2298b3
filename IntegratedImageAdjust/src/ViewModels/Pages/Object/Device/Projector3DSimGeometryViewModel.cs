/*
 * Holds the selected indices of two tab controls for the projector 3D simulation geometry page;
 * both start at zero and are read and written through plain accessors.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using LorviZa.Models;
using LorviZa.ViewModels.Common;
using System.Net.NetworkInformation;
using System.Resources;
using System.Security.Cryptography;
using System.Threading.Channels;
using System.Windows;
using String = System.String;

namespace LorviZa.ViewModels.Pages.Object.Device
{
    /// <summary>
    /// Projector 3D Simulation Geometry Tab ViewModel
    /// </summary>
    public class Projector3DSimGeometryViewModel : BasePageViewModel
    {
        private int _geometryTabIdx = 0;
        public int GeometryTabIdx
        {
            get { return _geometryTabIdx; }
            set
            {
                // Stores the value as given, with no range check against the tab count and no
                // change notification raised by this setter.
                _geometryTabIdx = value;
            }
        }

        private int _geometryMiddleTabIdx = 0;
        public int GeometryMiddleTabIdx
        {
            get { return _geometryMiddleTabIdx; }
            set
            {
                // As with GeometryTabIdx, any int is accepted, including negative values.
                _geometryMiddleTabIdx = value;
            }
        }

    }
}
