/*
 * Holds grade, position and level lists for filtering players, each starting empty rather than
 * null.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BRIDEREN
{
    public class PlayerReleaseFilter
    {
        public List<PlayerGrade> grades = new List<PlayerGrade>();
        public List<Position> positions = new List<Position>();
        public List<int> levels = new List<int>();
    }
}
