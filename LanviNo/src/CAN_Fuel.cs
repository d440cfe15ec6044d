/*
 * Serializable record pairing bak_number, default 1, with fuel, default -1.
 */
using System;

namespace LanviNo
{
    [Serializable]
    public class CAN_Fuel
    {
        public int bak_number = 1;
        public double fuel = -1;
    }
}
