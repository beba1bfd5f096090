/*
 * Holds Inspector references to Toggles, grouped under headers, and to three screen GameObjects,
 * plus private boolean flags. The class declares no methods, so nothing shown here reads the
 * toggles, switches the screens or changes the flags.
 */
using UnityEngine;
using UnityEngine.UI;

public class OberstufenManager : MonoBehaviour
{
    /// <summary>
    /// Headers only group the fields in the Inspector. They do not limit how many toggles in a
    /// group can be on at once; that would need a ToggleGroup on the Toggles themselves.
    /// </summary>
    [Header("LK1")]
    public Toggle tg_mathe;
    public Toggle tg_deutsch;

    [Header("LK2")]
    public Toggle tg_english;
    public Toggle tg_physik;
    public Toggle tg_bio;
    public Toggle tg_geschichte;


    [Header("Abwählbar")]
    public Toggle tg_fremdsprache;
    public Toggle tg_englisch_abwählbar;
    public Toggle tg_physik_abwählbar;
    public Toggle tg_chemie_abwählbar;
    public Toggle tg_bio_abwählbar;

    [Header("Musik/Kunst")]
    public Toggle tg_musik;
    public Toggle tg_kunst;

    [Header("Ersatz - Info")]
    public Toggle tg_geo_info;
    public Toggle tg_grw_info;

    [Header("Ersatz - Astro")]
    public Toggle tg_geo_astro;
    public Toggle tg_physik_astro;
    public Toggle tg_bio_astro;
    public Toggle tg_chemie_astro;
    public Toggle tg_grw_astro;

    [Header("Ersatz - Sprache")]
    public Toggle tg_geo_sprachen;
    public Toggle tg_grw_sprachen;

    [Header("Profil")]
    public Toggle tg_nawi;
    public Toggle tg_gewi;
    public Toggle tg_kuepro;
    
    [Header("2. Fremdsprache")]
    public Toggle tg_franzoesisch2;
    public Toggle tg_russisch2;
    public Toggle tg_latein2;

    /// <summary>
    /// Plain GameObjects rather than components, so showing or hiding a screen means changing its
    /// active state.
    /// </summary>
    [Header("Screens")]
    public GameObject screen_ersatz_sprache;
    public GameObject screen_schaubild_ende;
    public GameObject screen_profil;

    /// <summary>
    /// is_info and is_astro start false, while every other flag declared below starts true.
    /// </summary>
    bool is_info;
    bool is_astro;

    bool is_fremdsprache =true;
    bool is_englisch_as_gk = true;

    bool is_musik = true;
    bool is_kunst = true;

    bool is_grw = true;
    bool is_geo = true;

    bool is_bio_as_gk = true;
    bool is_physik_as_gk = true;
    bool is_chemie = true;

    bool is_grw_info = true;
    bool is_geo_info = true;
}
