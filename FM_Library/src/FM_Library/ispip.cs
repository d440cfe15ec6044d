/// <summary>
/// Even-odd ray casting test for whether point (x, y) lies inside a polygon of n vertices. xpo and
/// ypo are read from index 1 to n, and index 0 is ignored. Slot 0 of the copies is set to the last
/// vertex to close the ring, and each edge crossing y to the right of x flips the result.
/// </summary>
internal class ispip
{
   static public bool ispointinpolygon( double x, double y, int n, ref double[] xpo, ref double[] ypo)
   {
       // returns: true = point (x,y) lies inside the polygon, false = it does not
       bool tmp = false;
       int i, j;
       double[] xp = new double[0];
       double[] yp = new double[0];
       bool t1, t2;
       xp = new double[n + 1];
       yp = new double[n + 1];



       for ( i = 1; i <= n; ++i)
       {
           xp[i] = xpo[i];
           yp[i] = ypo[i];
       }

       xp[0] = xp[n];
       yp[0] = yp[n];
       i = 0;
       tmp = false;
       do
       {
           t1 = (y > yp[i]);
           t2 = (y <= yp[i + 1]);

           
           if (!((t1 && !t2) | (t2 && !t1)))
           {
               if (x - xp[i] < (y - yp[i]) * (xp[i + 1] - xp[i]) / (yp[i + 1] - yp[i]))
               {
                   tmp = !tmp;
               }
           }
           ++i;
       } while (!(i > n - 1));
        

       

       return tmp;

   }
}
