/*
 * Opens one of two PDFs in the PDF folder under Application.dataPath, by index 0 or 1 as in
 * PDFType. Other indices do nothing.
 */
using UnityEngine;

public class PDFManager : MonoBehaviour
{
    public static string PDFFolderPath() => Application.dataPath + "/PDF";

    public void showPDF(int pdfTypeInt)
    {
        if (pdfTypeInt == 0) Application.OpenURL(PDFFolderPath() + "/DreieckPDF.pdf");
        if (pdfTypeInt == 1) Application.OpenURL(PDFFolderPath() + "/LineareFunktionen.pdf");
    }

    public enum PDFType
    {
        Dreiecke = 0,
        LineareFunktionen = 1
    }
}
