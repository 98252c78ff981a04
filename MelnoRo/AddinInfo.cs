/*
 * Holds static, process-wide settings recording which host application the add-in runs in and its
 * version text.
 */
using System;
using System.Windows;


namespace MelnoRo
{
    public static class AddinInfo
    {
        public static AddinTypes AddinType { get; set; }
        public static string Version { get; set; }
    }

    public enum AddinTypes
    {
        [System.ComponentModel.Description("Revit")]
        Revit,
        [System.ComponentModel.Description("AutoCAD")]
        AutoCAD,
    }
}
