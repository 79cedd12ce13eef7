namespace GuiElements.Utils
{
    using System;
    using System.Windows;
    using System.Windows.Media.Media3D;

    public class Tesselate
    {
        #region Methods

        /// <summary>
        /// Получение трехмерной точки (x, y, z) по двум углам и радиусу (углы - в радианах).
        /// </summary>
        private static Point3D GetPosition(double theta, double phi, double radius)
        {
            // Spherical to Cartesian with Y up: phi runs from +Y (0, top) to -Y (pi, bottom), and
            // theta turns around Y starting from +Z.
            double x = radius * Math.Sin(theta) * Math.Sin(phi);
            double y = radius * Math.Cos(phi);
            double z = radius * Math.Cos(theta) * Math.Sin(phi);

            return new Point3D(x, y, z);
        }

        /// <summary>
        /// Получение вектора нормали по двум углам.
        /// </summary>
        private static Vector3D GetNormal(double theta, double phi)
        {
            // On a unit sphere each point equals its outward normal, which is already of unit
            // length.
            return (Vector3D)GetPosition(theta, phi, 1.0);
        }

        /// <summary>
        /// Перевод угла из градусов в радианы:
        /// rad = deg * (pi / 180).
        /// </summary>
        private static double DegToRad(double degrees)
        {
            return degrees / 180.0 * Math.PI;
        }

        /// <summary>
        /// Получение координаты текстуры по двум углам (angle0..360, angle0..180).
        /// </summary>
        private static Point GetTextureCoordinate(double theta, double phi)
        {
            // Maps theta 0..2pi to u 0..1 and phi 0..pi to v 0..1.
            return new Point(theta / (Math.PI * 2.0), phi / Math.PI);
        }

        /// <summary>
        /// Создание нормализованной сферы.
        /// </summary>
        /// <param name="tDiv">делитель угла theta, напр. 36 </param>
        /// <param name="pDiv">делитель угла phi, напр. 36 </param>
        /// <param name="radius">радиус сферы, напр. 1 </param>
        /// <returns></returns>
        public static MeshGeometry3D Create(int tDiv, int pDiv, double radius)
        {
            // For example, tDiv 36 gives steps of 10 degrees, and pDiv 36 gives steps of 5
            // degrees.
            double thetaDiv = DegToRad(360) / tDiv;
            double phiDiv = DegToRad(180) / pDiv;

            MeshGeometry3D mesh = new MeshGeometry3D();

            // Using <= adds a closing row and column, giving (pDiv+1)*(tDiv+1) vertices. Theta 0
            // and 2pi are duplicated so that u runs 0..1 without wrapping; 36 by 36 gives 1369
            // vertices.
            for (int ip = 0; ip <= pDiv; ip++)
            {
                double phi = ip * phiDiv;

                for (int it = 0; it <= tDiv; it++)
                {
                    double theta = it * thetaDiv;

                    Point3D p = GetPosition(theta, phi, radius);
                    mesh.Positions.Add(p);
                    mesh.Normals.Add(GetNormal(theta, phi));
                    mesh.TextureCoordinates.Add(GetTextureCoordinate(theta, phi));
                }
            }

            for (int ip = 0; ip < pDiv; ip++)
            {
                for (int it = 0; it < tDiv; it++)
                {
                    int x0 = it;
                    int x1 = it + 1;
                    // The row stride is tDiv + 1 because of the duplicated seam column.
                    int y0 = ip * (tDiv + 1);
                    int y1 = (ip + 1) * (tDiv + 1);

                    // Two triangles per quad, 6 indices each quad, so 36 by 36 gives 7776 indices.
                    // The order of the indices sets which side faces front.
                    mesh.TriangleIndices.Add(x0 + y0);
                    mesh.TriangleIndices.Add(x0 + y1);
                    mesh.TriangleIndices.Add(x1 + y0);

                    mesh.TriangleIndices.Add(x1 + y0);
                    mesh.TriangleIndices.Add(x0 + y1);
                    mesh.TriangleIndices.Add(x1 + y1);
                }
            }

            // A frozen mesh can no longer be modified but can be shared across threads.
            mesh.Freeze();
            return mesh;
        }

        #endregion Methods
    }
}
