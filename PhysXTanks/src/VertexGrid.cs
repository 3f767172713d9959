/*
 * Builds a flat triangle grid on the XZ plane at y = 0, with rows cells along X and columns cells
 * along Z. It creates (rows+1)*(columns+1) points and two triangles per cell, six indices each.
 * With rows 2 and columns 1 that is 6 points and 12 indices, the first cell being triangles 0,1,3
 * and 3,1,4.
 */
using Microsoft.Xna.Framework;

namespace PhysXTanks
{
    class VertexGrid
    {
        private VertexGrid(Vector3[] points, int[] indices)
        {
            this.Points = points;
            this.Indices = indices;
        }

        public static VertexGrid CreateGrid(int rows, int columns)
        {
            int rows1 = rows + 1;
            int columns1 = columns + 1;

            VertexGrid vertexGrid = new VertexGrid(new Vector3[rows1 * columns1], new int[rows * columns * 2 * 3]);

            //Fill the grid with points
            for (int x = 0; x < rows1; x++)
            {
                for (int z = 0; z < columns1; z++)
                {
                    // Points are laid out row by row along X, so the point at (x, z) sits at index
                    // z*(rows+1)+x; the triangle indices below depend on this layout.
                    vertexGrid.Points[z * rows1 + x] = new Vector3(x, 0, z);
                }
            }

            int index = 0;
            int point = 0;

            for (int z = 0; z < columns; z++)
            {
                for (int x = 0; x < rows; x++)
                {
                    vertexGrid.Indices[index++] = point;
                    vertexGrid.Indices[index++] = point + 1;
                    // Adding rows1 reaches the point directly above in Z, so each cell uses its
                    // four corners point, point+1, point+rows1 and point+rows1+1.
                    vertexGrid.Indices[index++] = point + rows1;

                    vertexGrid.Indices[index++] = point + rows1;
                    vertexGrid.Indices[index++] = point + 1;
                    vertexGrid.Indices[index++] = point + rows1 + 1;

                    point++;
                }
                // Skips the last point of each line, which starts no cell, so the next line's
                // cells begin at its first point.
                point++;
            }

            return vertexGrid;
        }

        public Vector3[] Points { get; private set; }
        public int[] Indices { get; private set; }
    }
}
