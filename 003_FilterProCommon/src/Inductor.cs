/*
 * A circuit element holding an inductance. Setting a negative value is ignored, so the stored
 * value keeps its last non-negative value.
 */
using System;

using FilterPro.Common.Enumerations;

namespace FilterPro.Common
{   
    [System.Serializable]
    public class Inductor : Element
    {
        private double _inductance;
        public double Inductance
        {
            get
            {
                return _inductance;
            }
            set
            {
                if (value >= 0)
                {
                    _inductance = value;
                }
            }
        }
    }
}
