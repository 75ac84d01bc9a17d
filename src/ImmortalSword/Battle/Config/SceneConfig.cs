using System;
using UnityEngine;

namespace ImmortalSword.Battle.Config
{
    /// <summary>
    /// Battle scene geometry in world units. The defaults fit a 720x1280 portrait screen at 100
    /// pixels per unit; board lines count up from the last lane (0) to the spawn line (EnemyLines).
    /// </summary>
    [Serializable]
    public class SceneConfig
    {
        public Vector2 Size { get; set; } = new Vector2(7.2f, 12.8f);

        public Vector2 CellSize { get; set; } = new Vector2(1.1f, 0.95f);

        /// <summary>x = columns per line, y = lanes.</summary>
        public Vector2Int MatrixSize { get; set; } = new Vector2Int(6, 9);

        /// <summary>Lanes a monster crosses between the spawn line and the terminus.</summary>
        public int EnemyLines { get; set; } = 9;

        /// <summary>Board line of the three fixed props; -1 is the free lane under the last one.</summary>
        public int FixedLine { get; set; } = -1;

        public float VerticalMargin { get; set; } = 1.5f;

        /// <summary>
        /// Top-left corner of the hidden spawn line: odd lines start at Origin.x, even lines half a
        /// cell to the right, so the board is MatrixSize.x + 0.5 cells wide.
        /// </summary>
        public Vector2 Origin { get; set; } = new Vector2(-3.575f, 7.35f);
    }
}
