/*
 * Reads Revit element parameters, looked up by name through AlviRo.GetParameter, as text or
 * doubles. A missing parameter, or one with the wrong storage type, gives an empty string or 0
 * instead of an error. The doubles are raw AsDouble values in Revit internal units. Only
 * GetTotalLengthText converts to the document's display units.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace RalmeNo.Utilities {
    /// <summary>
    /// Utility method to help work with Element properties
    /// </summary>
    public static class CalcUtil {
        /// <summary>
        /// gets element parameter value reading
        /// </summary>
        /// <param name="parameter"></param>
        /// <param name="document"></param>
        /// <returns></returns>
        public static string GetDisplayValue(Parameter parameter, Document document) {
            string displayedVal = "";
            // ElementId parameters show the referenced element's name prefixed with a label, or an
            // empty string when the element is missing or unnamed. String parameters may return
            // null from AsString. Other storage types use AsValueString, which formats with units.
            switch (parameter.StorageType) {
                case StorageType.ElementId:
                    ElementId id = parameter.AsElementId();
                    var element = document.GetElement(id);

                    var elementName = element is null ? "" : element.Name;
                    if (elementName != "") {
                        displayedVal = "Element Name - " + elementName;
                    }
                    break;
                case StorageType.String:
                    displayedVal = parameter.AsString();
                    break;
                default:
                    displayedVal = parameter.AsValueString();
                    break;
            }
            return displayedVal;
        }

        /// <summary>
        /// gets the parameter value as text
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static string GetValue(Element element, string parameter) {
            string val = string.Empty;
            string output = "";
            var parm = AlviRo.GetParameter(element, parameter);
            if (parm != null) {
                if (parm.StorageType == StorageType.String) {
                    output = parm.AsString();
                } else {
                    output = parm.AsValueString();
                }
            }

            // Normalizes a null from AsString or AsValueString to an empty string.
            if (output != null) {
                val = output;
            }
            return val;
        }

        public static double GetValueAsDouble(Element element, string parameter) {
            double val = 0.0;
            var parm = AlviRo.GetParameter(element, parameter);
            if (parm != null && parm.StorageType == StorageType.Double) {
                val = parm.AsDouble();
            }
            return val;
        }

        /// <summary>
        /// gets Width x Height
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static string GetArea(Element element) {
            var val = string.Empty;
            var param = "Height";
            double h = 0;
            double w = 0;
            double area = 0.0;

            var parm = AlviRo.GetParameter(element, param);
            if (parm != null && parm.StorageType == StorageType.Double) {
                h = parm.AsDouble();
            }

            param = "Width";
            parm = AlviRo.GetParameter(element, param);
            if (parm != null && parm.StorageType == StorageType.Double) {
                w = parm.AsDouble();
            }
            // Height and Width are multiplied in internal units without conversion, and a missing
            // parameter counts as 0. So Height 3 and Width 2 give "6", and a missing Width gives
            // an empty string.
            area = h * w;
            if (area != 0) {
                val = area.ToString();
            }
            return val;
        }

        public static double GetAreaValue(Element element) {
            double val = 0;

            var param = "Area";
            var parm = AlviRo.GetParameter(element, param);
            if (parm != null && parm.StorageType == StorageType.Double) {
                val = parm.AsDouble();
            }
            return val;
        }

        public static double GetValumeValue(Element element) {
            double val = 0;

            var param = "Volume";
            var parm = AlviRo.GetParameter(element, param);
            if (parm != null && parm.StorageType == StorageType.Double) {
                val = parm.AsDouble();
            }
            return val;
        }
        public static double GetLengthValue(Element element, string paramStr) {
            double val = 0;

            var parm = AlviRo.GetParameter(element, paramStr);
            if (parm != null && parm.StorageType == StorageType.Double) {
                val = parm.AsDouble();
            }
            return val;
        }

        /// <summary>
        /// Sums the Length parameter of the elements and formats it in the document's length
        /// units, as the grids show areas: two decimals and the unit symbol when the units have
        /// one, or an empty string for a zero total.
        /// </summary>
        public static string GetTotalLengthText(IEnumerable<Element> elements, Document document) {
            // Elements without a Double "Length" parameter add 0, and an empty sequence sums to 0,
            // so both cases return an empty string.
            double length = elements.Sum(element => GetLengthValue(element, "Length"));
            if (length == 0) {
                return string.Empty;
            }
            FormatOptions lengthFormatOptions = document.GetUnitsFormatOptions(UnitType.UT_Length);
            // Rounding to two places happens in internal units before conversion. A total of
            // 10.004 becomes 10.00, then its display-unit equivalent, and {0:F} below formats it
            // again with two decimals in the current culture.
            length = UnitUtils.ConvertFromInternalUnits(Math.Round(length, 2), lengthFormatOptions.DisplayUnits);
            string unitName = string.Empty;
            // Without a unit symbol, unitName stays empty and the result ends with a trailing
            // space.
            if (lengthFormatOptions.CanHaveUnitSymbol() && lengthFormatOptions.UnitSymbol != UnitSymbolType.UST_NONE) {
                unitName = LabelUtils.GetLabelFor(lengthFormatOptions.UnitSymbol);
            }
            return string.Format("{0:F} {1}", length, unitName);
        }
    }
}
