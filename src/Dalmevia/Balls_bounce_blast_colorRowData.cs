/*
 * Serialisable row pairing a skin type and sort order with an int colour list.
 */
using System.Collections.Generic;
using Dalmevia;

namespace Dalmevia
{
    [System.Serializable]
    public class Balls_bounce_blast_colorRowData : VRowData
    {
        public int skinType;
        public int sort;
        public List<int> color;
    }
}
