/*
 * Holds display options for a camera with fixed starting values; each property reads and writes
 * only its own backing field, with no checks.
 */
using LorviZa.Model;
using System;

namespace GarvoLio.Data
{
    [Serializable]
    public class CameraAppearance
    {

        /// <summary>
        /// The four IIAColor components all start at 255.
        /// </summary>
        private IIAColor _color = new IIAColor(255,255,255,255);

        private bool _capArea = false;

        private bool _line = false;

        private bool _triangle = false;

        /// <summary>
        /// Mesh and ViewType start with "-" as their text rather than null.
        /// </summary>
        private string _mesh = "-";

        private string _viewType = "-";

        public IIAColor Color { get => _color; set => _color = value; }
        public bool CapArea { get => _capArea; set => _capArea = value; }
        public bool Line { get => _line; set => _line = value; }
        public bool Triangle { get => _triangle; set => _triangle = value; }
        public string Mesh { get => _mesh; set => _mesh = value; }
        public string ViewType { get => _viewType; set => _viewType = value; }
    }
}
