/*
 * Serializable set of a description, a camera field of view, and a fog color with start and end
 * distances.
 */
using Valvador;
using BRIDEREN.Simulation;
using System;
using UnityEngine;

namespace BRIDEREN.Ingame
{
    [Serializable]
    public class ViewSettingParam
    {
        public string desc;

        public float fov;
        public Color fogColor;
        public float fogStart;
        public float fogEnd;
    }
}
