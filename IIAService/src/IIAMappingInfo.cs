
/*
 * Keeps two grids of the same size, texture positions and 3D mapping positions, indexed [x, y]
 * with x below MapWidth. Setting either dimension reallocates both grids once both are nonzero,
 * which discards their earlier contents; until then, both getters return null. For example,
 * setting width 4 and then height 3 allocates 4 × 3 grids only on the second set.
 */
namespace LorviZa.Service
{
    public class IIAMappingInfo
    {
        private AvOglPos[,] texturePos { get; set; }
        private AvOglPos3D[,] mappingPos { get; set; }

        private int mapWidth;
        private int mapHeight;
        public int MapWidth
        {
            get { return mapWidth; }
            set
            {
                mapWidth = value;
                // A zero dimension skips reallocation and keeps the previous grids, so their size
                // may then differ from MapWidth and MapHeight.
                if (mapWidth != 0 && mapHeight != 0)
                {
                    texturePos = new AvOglPos[mapWidth, mapHeight];
                    mappingPos = new AvOglPos3D[mapWidth, mapHeight];
                }
            }
        }
        public int MapHeight
        {
            get { return mapHeight; }
            set
            {
                mapHeight = value;
                if (mapWidth != 0 && mapHeight != 0)
                {
                    texturePos = new AvOglPos[mapWidth, mapHeight];
                    mappingPos = new AvOglPos3D[mapWidth, mapHeight];
                }
            }
        }

        /// <summary>
        /// Returns the array itself, so callers write its elements in place.
        /// </summary>
        public AvOglPos[,] TexturePos
        {
            get { return texturePos; }
        }

        public AvOglPos3D[,] MappingPos
        {
            get { return mappingPos; }
        }
    }
}
