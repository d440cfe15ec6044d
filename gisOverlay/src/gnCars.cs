/*
 * Holds the cars shown on a canvas in an untyped list and gives each new car a reference to that
 * canvas. Cars are matched by id with linear scans. Adding does not check for duplicates, so with
 * repeated ids `findCar` returns the first match and `removeCar` removes only that one. Exceptions
 * are caught and logged through the canvas when one is set, and `addCar` and `findCar` return null
 * on failure.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace gisOverlay
{
    public class gnCars
    {
        public ArrayList Cars;  //машины на экране

        private gisCanva canva;

        public gnCars(gisCanva c)
        {
            Cars = new ArrayList();
            canva = c;
        }


        public gnCar addCar(long id, string name)
        {

            try
            {
                gnCar carz = new gnCar();
                carz.id = id;
                carz.canva = canva;
                // A null name becomes a default built from the id, so id 42 gives "Объект 42".
                if (name == null) name = "Объект " + id.ToString();
                carz.name = name;
                
                // No check for an existing id, so the same id can be added twice.
                Cars.Add(carz);
                
                return carz;
            }
            catch (Exception ex)
            {
                if(canva != null) canva.log("gnCars.addCar: " + ex.Message);
                return null;
            }
            
        }

        public void removeCar(long id)
        {
            try
            {
                for (int i = 0; i < Cars.Count; i++)
                {
                    if (((gnCar)Cars[i]).id == id)
                    {
                        ((gnCar)Cars[i]).BOs.Clear();
                        // The route points are cleared first, then the car is removed by
                        // reference, and the method returns after the first match.
                        Cars.Remove((gnCar)Cars[i]);
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                if (canva != null) canva.log("gnCars.removeCar: " + ex.Message);
            }
        }

        public void removeAllCars()
        {
            try
            {
                // Every car's route points are cleared before the list itself is emptied.
                for (int i = 0; i < Cars.Count; i++)
                {
                    ((gnCar)Cars[i]).BOs.Clear();
                }

                Cars.Clear();

                
            }
            catch (Exception ex)
            {
                if (canva != null) canva.log("gnCars.removeAllCars: " + ex.Message);
            }
        }

        public gnCar findCar(long id)
        {
            try
            {
                if (Cars.Count > 0)
                {
                    // The foreach casts each item to gnCar, so a foreign object in the list
                    // throws; that is logged and null is returned.
                    foreach (gnCar car in Cars)
                    {
                        if (car.id == id) return car;
                    }
                }
            }
            catch (Exception ex)
            {
                if (canva != null) canva.log("gnCars.findCar: " + ex.Message);
            }
            return null;
        }

    }
}
