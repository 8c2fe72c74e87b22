/*
 * Serialisable stage row: scene id, initial and empty drop-ball id lists, and a drop interval.
 */
using System.Collections.Generic;
using Dalmevia;

namespace Dalmevia
{
    [System.Serializable]
    public class Balls_bounce_blast_stageRowData : VRowData
    {
        public int sceneId;
        public List<int> initDropBall;
        public List<int> emptyDropBall;
        public int dropBallInterval;
    }
}
