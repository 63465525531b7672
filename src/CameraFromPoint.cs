/*
 * Computes a camera position on a sphere around a center point from yaw, pitch and zoom, plus the
 * up direction for that position. UpdateCameraFromScrollers reduces the yaw with % 360 and passes
 * it, the pitch and the zoom as radius to RotateFromOrign, then picks the up vector.
 * FindAngleFromCenter turns a point back into a yaw in the same convention.
 */
using System;
using Cal.CalIO;
using CalMAN_Workflow;
using System.Windows;
using System.Windows.Controls;

namespace CalUI
{
    public class CameraFromPoint
    {
        static double degToRad = Math.PI / 180;
        static double RadToDeg = 180 / Math.PI;

        public static Point3D UpdateCameraFromScrollers(Point3D CameraCenter, CameraOrientation OrientationInfo,
                                               out Vector3 upDir)
        {
            // C# % keeps the sign, so a yaw of 390 becomes 30 and -30 stays -30; pitch is used as
            // given.
            double h_angle = OrientationInfo.Yaw % 360;
            double v_angle = OrientationInfo.Pitch;

            Point3D cameraPoint = RotateFromOrign(CameraCenter,
                                                  h_angle,
                                                  v_angle,
                                                  OrientationInfo.Zoom);
            upDir = new Vector3(0, 0, 1);

            // At pitch 0 or 180 the camera looks straight along Z, so the default +Z up would be
            // parallel to the view; these two cases derive up from the yaw instead.
            if (OrientationInfo.Pitch == 0)
            {
                double xUpDir = -Math.Sin(h_angle * degToRad);
                double yUpDir = -Math.Cos(h_angle * degToRad);

                upDir = new Vector3(xUpDir, yUpDir, -1);
            }

            if (OrientationInfo.Pitch == 180)
            {
                double xUpDir = Math.Sin(h_angle * degToRad);
                double yUpDir = Math.Cos(h_angle * degToRad);

                upDir = new Vector3(xUpDir, yUpDir, 1);
            }

            return cameraPoint;
        }

        private static Point3D RotateFromOrign(Point3D origin,
                    double h_angle,
                    double v_angle,
                    double radius)
        {

            if (v_angle != 0 && v_angle != 180)
            {
                double toRadians_v = v_angle * degToRad;
                double toRadians_h = h_angle * degToRad;
                double x = radius * Math.Cos(toRadians_h) * Math.Sin(toRadians_v);
                double y = radius * Math.Sin(toRadians_h) * Math.Sin(toRadians_v);
                double z = radius * Math.Cos(toRadians_v);

                // X and Y are swapped, so yaw 0 lies on the +Y side and yaw 90 on +X: yaw 90,
                // pitch 90, zoom 10 gives x 0, y 10, z 0, so the point is center + (10, 0, 0).
                Point3D newPoint = new Point3D(origin.X + y, origin.Y + x, origin.Z + z);

                return newPoint;
            }
            else if (v_angle == 0)
            {
                return new Point3D(origin.X, origin.Y, origin.Z + radius);
            }
            else
            {
                return new Point3D(origin.X, origin.Y, origin.Z - radius);
            }
        }

        private static double FindAngleFromCenter(Point3D cameraPoint, Point3D origin)
        {
            double y = cameraPoint.Y - origin.Y;
            double x = cameraPoint.X - origin.X;

            double slope = (y) / (x);

            double newAngle;

            // For x > 0 the result is 90 - atan(y/x), so +X gives 90; for x < 0 it is 270 -
            // atan(y/x), so -X gives 270; when x is 0 the slope is infinite or NaN without
            // throwing, and the last branch returns 0 or 180.
            if (x > 0)
            {
                newAngle = Math.Atan(slope) * RadToDeg;
                newAngle += 90;
                newAngle = 0 - (newAngle - 180);
            }
            else if (x < 0)
            {
                newAngle = Math.Atan(slope) * RadToDeg;
                newAngle += 90;
                newAngle = 0 - (newAngle - 180) + 180;
            }
            else
            {
                if (y >= 0)
                    newAngle = 0;
                else
                    newAngle = 180;
            }

            return newAngle;
        }
    }
}
