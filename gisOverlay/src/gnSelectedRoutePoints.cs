/*
 * Hit-tests a mouse position against the route points in `points`. `IsSel` updates every point's
 * `Selected` flag, remembers the last point hit in `SelectedPoint`, and mirrors the result in the
 * class-level `Selected`.
 */
using System;
using System.Collections;

namespace gisOverlay
{
    public class gnSelectedRoutePoints
    {
        gisCanva canva;
        public gnRoutePoint SelectedPoint;
        public bool Selected;
        private int radius;
        public ArrayList points = new ArrayList();

        public gnSelectedRoutePoints(gisCanva _canva)
        {
            canva = _canva;
            this.points.Clear();
        }

        public void DrawOreal(){
        }

        /// <summary>
        /// Проверка на то что курсор мыши находится на данной точке маршрута
        /// </summary>
        /// <param name="x">Координата мыши по Х</param>
        /// <param name="y">Координата мыши по У</param>
        /// <returns></returns>
        public bool IsSel(int x, int y)
        {
            bool hit = false;
            // Cleared first so that a miss leaves no stale selection.
            SelectedPoint = null;
            try
            {
                if (points.Count > 0)
                {
                    // Every point is visited even after a hit, so all flags are refreshed; when
                    // hit areas overlap, all of them are marked and the last one in the list
                    // becomes `SelectedPoint`.
                    foreach (gnRoutePoint routePoint in points)
                    {
                        // The hit area is a square of half-side `MapScale`*2 with strict bounds;
                        // at scale 3 the mouse must be less than 6 px from the point on both axes.
                        if ((x > routePoint.ObjectBasePoint.X - (canva.MapScale * 2)) && (x < routePoint.ObjectBasePoint.X + (canva.MapScale * 2)) &&
                            (y > routePoint.ObjectBasePoint.Y - (canva.MapScale * 2)) && (y < routePoint.ObjectBasePoint.Y + (canva.MapScale * 2)))
                        {
                            routePoint.Selected = true;
                            SelectedPoint = routePoint;
                            hit = true;
                        }
                        else
                        {
                            routePoint.Selected = false;
                        }
                    }
                }
        
            }
            catch (Exception ex)
            {
                if (canva != null)
                {
                    canva.log("gnSelectedRoutePoints.IsSel: " + ex.Message);
                }
                // An exception reports no hit.
                hit = false;
            }

            if (hit)
            {
                Selected = true;
            }
            else
            {
                Selected = false;
            }
            return hit;
        }

    }
}
