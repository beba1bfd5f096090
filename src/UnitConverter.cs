/*
 * Converts a number between units of length, area, volume and speed. Each converter first scales
 * the input to a base unit (metre, square metre, cubic metre, metre per second) and stores it in a
 * shared static field, then scales from that base to the target unit. Each category pairs an enum
 * with a label array in the same order, so a label's index equals the enum member's numeric value.
 */
using System;
using UnityEngine;

internal class UnitConverter
{
    //Delcare variable
    public enum UnitCategories
    {
        Strecke,
        Flaeche,
        Volumen,
        Geschwindigkeit
    }
    /// <summary>
    /// Static arrays are filled once when the type is initialized. They hold whatever
    /// LanguageManager.SetText returned then and are not rebuilt later.
    /// </summary>
    public static string[] UnitCategories_string_array = new string[] {LanguageManager.SetText("Strecke", "Distance"), LanguageManager.SetText("Fläche", "Area"), LanguageManager.SetText("Volumen", "Volume"), LanguageManager.SetText("Geschwindigkeit", "Velocity")};
    //Weg Konverter
    public enum Weg
    {
        mm,
        cm,
        dm,
        m,
        km,
        NM
    }
    /// <summary>
    /// Six labels, one per Weg member in enum order, so index 5 is the label for NM.
    /// </summary>
    public static string[] weg_string_array = new string[] {LanguageManager.SetText("Millimeter", "Millimeters"), LanguageManager.SetText("Zentimeter", "Centimeters"), LanguageManager.SetText("Dezimter", "Decimeter"), "Meter", "Kilometer", LanguageManager.SetText("Nautische Meilen", "Nautic Miles")};

    /// <summary>
    /// Example: 2.5 km becomes 2500 m, and 2500 / 1852 ≈ 1.35 NM. Converting through metres means
    /// any pair of units needs only one factor per unit.
    /// </summary>
    public static double WegConverter(Double value, Weg weg_From, Weg weg_To)
    {
        switch ( weg_From )
        {
            case Weg.m:
                standard_m = value;
                break;
            case Weg.dm:
                standard_m = 0.1 * value;
                break;
            case Weg.cm:
                standard_m = 0.01 * value;
                break;
            case Weg.mm:
                standard_m = 0.001 * value;
                break;
            case Weg.km:
                standard_m = 1000.0 * value;
                break;
            case Weg.NM:
                standard_m = 1852.0 * value;
                break;
        }
        // The default branch returns 0 for a target that is not a defined Weg member.
        switch ( weg_To )
        {
            case Weg.m:
                return standard_m;
            case Weg.mm:
                return standard_m * 1000.0;
            case Weg.cm:
                return standard_m * 100.0;
            case Weg.dm:
                return standard_m * 10.0;
            case Weg.km:
                return standard_m * 0.001;
            case Weg.NM:
                return standard_m / 1852.0;
            default:
                return 0;
        }
    }
    //Flaechen Konverter
    public enum Flaeche
    {
        Smm,
        Scm,
        Sdm,
        Sm,
        Skm,
    }
    public static string[] flaeche_string_array = new string[] {LanguageManager.SetText("Quadratmillimeter", "Squar millimeters"), LanguageManager.SetText("Quadratzentimeter", "Square centimeters"), LanguageManager.SetText("Quadratdezimeter", "Square decimeters"), LanguageManager.SetText("Quadratmeter", "Square meters"), LanguageManager.SetText("Quadratkilometer", "Square kilometers")};

    /// <summary>
    /// Area factors are the squares of the length factors. Example: 3 Sdm → 3 / 100 = 0.03 m² →
    /// 0.03 × 10000 = 300 Scm.
    /// </summary>
    public static double FlaechenConverter(double value, Flaeche flaeche_From, Flaeche flaeche_To)
    {
        switch ( flaeche_From )
        {
            case Flaeche.Sm:
                standard_Square_m = value;
                break;
            case Flaeche.Smm:
                standard_Square_m = value / 1000000.0;
                break;
            case Flaeche.Scm:
                standard_Square_m = 0.0001 * value;
                break;
            case Flaeche.Sdm:
                standard_Square_m = value / 100.0;
                break;
            case Flaeche.Skm:
                standard_Square_m = 1000000.0 * value;
                break;
        }
        switch ( flaeche_To )
        {
            case Flaeche.Sm:
                return standard_Square_m;
            case Flaeche.Smm:
                return standard_Square_m * 1000000.0;
            case Flaeche.Scm:
                return standard_Square_m * 10000.0;
            case Flaeche.Sdm:
                return standard_Square_m * 100.0;
            case Flaeche.Skm:
                return standard_Square_m / 1000000.0;
            default:
                return 0;
        }
    }
    //Volumen Konverter
    public enum Volumen
    {
        Cmm,
        Ccm,
        Cdm,
        Cm,
        Ckm,
        ml,
        cl,
        dl,
        l,
        hl
    }
    public static string[] volumen_string_array = new string[] {LanguageManager.SetText("Kubikmillimeter", "Cubic millimeter"), LanguageManager.SetText("Kubikzentimeter", "Cubic centimeters"), LanguageManager.SetText("Kubikdezimeter", "Cubic decimeters"), LanguageManager.SetText("Kubikmeter", "Cubic meters"), LanguageManager.SetText("Kubikkilometer", "Cubic kilometers"), LanguageManager.SetText("Milliter", "Milliliters"), LanguageManager.SetText("Zentiliter", "Centiliters"), LanguageManager.SetText("Deziliter", "Deciliters"), LanguageManager.SetText("Liter", "Liters"), LanguageManager.SetText("Hektoliter", "Hectoliters")};

    /// <summary>
    /// Volume factors are cubes of the length factors, with litre-based units fitted in. Example: 2
    /// l → 0.002 m³ → 2000 Ccm.
    /// </summary>
    public static double VolumenConverter(double value, Volumen volumen_from, Volumen volumen_to)
    {
        switch ( volumen_from )
        {
            case Volumen.Cm:
                standard_Cubic_m = value;
                break;
            case Volumen.Cmm:
                standard_Cubic_m = value / 1000000000.0;
                break;
            case Volumen.Ccm:
                standard_Cubic_m = value / 1000000.0;
                break;
            case Volumen.Cdm:
                standard_Cubic_m = value / 1000.0;
                break;
            case Volumen.Ckm:
                standard_Cubic_m = 1000000000.0 * value;
                break;
            // One litre equals one cubic decimetre, so l and Cdm share the factor 1000.
            case Volumen.l:
                standard_Cubic_m = value / 1000.0;
                break;
            case Volumen.cl:
                standard_Cubic_m = value / 100000.0;
                break;
            case Volumen.ml:
                standard_Cubic_m = value / 1000000.0;
                break;
            case Volumen.dl:
                standard_Cubic_m = value / 10000.0;
                break;
            case Volumen.hl:
                standard_Cubic_m = value / 10.0;
                break;
        }
        switch ( volumen_to )
        {
            case Volumen.Cm:
                return standard_Cubic_m;
            case Volumen.Cmm:
                return standard_Cubic_m * 1000000000.0;
            case Volumen.Ccm:
                return standard_Cubic_m * 1000000.0;
            case Volumen.Cdm:
                return standard_Cubic_m * 1000.0;
            case Volumen.Ckm:
                return standard_Cubic_m / 1000000000.0;
            case Volumen.l:
                return standard_Cubic_m * 1000.0;
            case Volumen.cl:
                return standard_Cubic_m * 100000.0;
            case Volumen.ml:
                return standard_Cubic_m * 1000000.0;
            case Volumen.dl:
                return standard_Cubic_m * 10000.0;
            case Volumen.hl:
                return standard_Cubic_m * 10.0;
            default:
                return 0;
        }
    }
    //Geschwindigkeit Konverter
    public enum Geschwindigkeit
    {
        kmh,
        ms
    }
    public static string[] geschwindigkeit_string_array = new string[] {"Km/h", "m/s"};

    /// <summary>
    /// 1 m/s equals 3.6 km/h. Example: 36 km/h → 36 / 3.6 = 10 m/s.
    /// </summary>
    public static double GeschwindigkeitConverter(double value, Geschwindigkeit geschwindigkeit_from, Geschwindigkeit geschwindigkeit_to)
    {
        switch ( geschwindigkeit_from )
        {
            case Geschwindigkeit.kmh:
                standard_Velocity_ms = value / 3.6;
                break;
            case Geschwindigkeit.ms:
                standard_Velocity_ms = value;
                break;
        }
        switch ( geschwindigkeit_to )
        {
            case Geschwindigkeit.kmh:
                return standard_Velocity_ms * 3.6;
            case Geschwindigkeit.ms:
                return standard_Velocity_ms;
        }
        // Reached only when the target is not a defined Geschwindigkeit member.
        return 0;
    }

    /// <summary>
    /// Holds the base-unit value between the two switches of a single call. Each converter writes
    /// its own field before reading it, and the fields are shared by all callers.
    /// </summary>
    static double standard_m = 0, standard_Square_m = 0, standard_Cubic_m = 0, standard_Velocity_ms = 0;
}
