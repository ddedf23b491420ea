/*
 * Sets a UI Text on its own object to a translation chosen by the device's system language. There
 * are two entry points. Start, when userStartFunction is on, copies one of seven single-language
 * string fields. Translate takes a key such as "card", picks the array for that key and reads the
 * entry at the language's fixed index. Both leave the text as it was when no case matches: English
 * under Start, an unknown key under Translate. Every array shares one layout: 0 Spanish, 1
 * Russian, 2 Japanese, 3 Portuguese, 4 Chinese, 5 Arabic, 6 Korean, 7 every other language.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Needs a Text on the same object, since both entry points fetch it with GetComponent and write to
/// it.
/// </summary>
public class LanguageController : MonoBehaviour
{
    /// <summary>
    /// Cached Text, set in Start and set again in Translate.
    /// </summary>
    Text text;
    public string[] card;
    public string[] ship;
    public string[] tile;
    public string[] wait;
    public string[] start;
    public string[] win;
    public string[] lose;
    public string[] disconnect;
    public string[] tapToQuit;


    /// <summary>
    /// When this is off, Start only looks up the Text and leaves the label alone. That suits labels
    /// that are filled through Translate.
    /// </summary>
    public bool userStartFunction = true;

    /// <summary>
    /// These fields are empty by default. With userStartFunction on and a field left unset, Start
    /// blanks the label on devices of that language.
    /// </summary>
    public string spanish = string.Empty;
    public string portuguese = string.Empty;
    public string russian = string.Empty;
    public string japanese = string.Empty;
    public string chenese = string.Empty;
    public string arabic = string.Empty;
    public string korean = string.Empty;

    void Start()
    {
        text = gameObject.GetComponent<Text>();

        if (userStartFunction == true)
        {

            // English and any language not listed keep the text the Text already had, so the
            // label's own text acts as the English version.
            switch (Application.systemLanguage)
            {
                // All three Chinese enum values share one string.
                case SystemLanguage.Chinese:
                case SystemLanguage.ChineseTraditional:
                case SystemLanguage.ChineseSimplified:
                    text.text = chenese;
                    break;

                case SystemLanguage.Japanese:
                    text.text = japanese;
                    break;

                case SystemLanguage.Russian:
                    text.text = russian;
                    break;

                case SystemLanguage.Portuguese:
                    text.text = portuguese;
                    break;

                case SystemLanguage.Korean:
                    text.text = korean;
                    break;

                case SystemLanguage.Spanish:
                    text.text = spanish;
                    break;

                case SystemLanguage.Arabic:
                    text.text = arabic;
                    break;

            }
        }

    }

    /// <summary>
    /// word must be one of eight exact, case-sensitive keys, and any other key leaves the text
    /// unchanged. The chosen array needs at least eight entries because the default case reads
    /// index 7. A null or short array throws only for the key that uses it.
    /// </summary>
    public void Translate(string word)
    {
        // Fetched here as well, so Translate works even when another script calls it before this
        // component's Start has run.
        text = gameObject.GetComponent<Text>();

        // For example, on a Korean device Translate("win") takes the Korean branch and shows
        // win[6].
        switch (Application.systemLanguage)
        {
            case SystemLanguage.Chinese:
            case SystemLanguage.ChineseTraditional:
            case SystemLanguage.ChineseSimplified:

                // Every branch tests the keys in the same order. The first match sets the text and
                // ends the chain.
                if (word == "card")
                {
                    text.text = card[4];

                }
                else if (word == "ship")
                {
                    text.text = ship[4];

                }
                else if (word == "tile")
                {
                    text.text = tile[4];

                }
                else if (word == "wait")
                {
                    text.text = wait[4];

                }
                else if (word == "start")
                {
                    text.text = start[4];

                }
                else if (word == "win")
                {
                    text.text = win[4];

                }
                else if (word == "lose")
                {
                    text.text = lose[4];

                }
                else if (word == "disconnect")
                {
                    text.text = disconnect[4];
                }

                break;

            // Japanese reads index 2 of each array, matching the third entry of the word arrays.
            case SystemLanguage.Japanese:
                if (word == "card")
                {
                    text.text = card[2];

                }
                else if (word == "ship")
                {
                    text.text = ship[2];

                }
                else if (word == "tile")
                {
                    text.text = tile[2];

                }
                else if (word == "wait")
                {
                    text.text = wait[2];

                }
                else if (word == "start")
                {
                    text.text = start[2];

                }
                else if (word == "win")
                {
                    text.text = win[2];

                }
                else if (word == "lose")
                {
                    text.text = lose[2];

                }
                else if (word == "disconnect")
                {
                    text.text = disconnect[2];
                }

                break;

            case SystemLanguage.Russian:
                if (word == "card")
                {
                    text.text = card[1];

                }
                else if (word == "ship")
                {
                    text.text = ship[1];

                }
                else if (word == "tile")
                {
                    text.text = tile[1];

                }
                else if (word == "wait")
                {
                    text.text = wait[1];

                }
                else if (word == "start")
                {
                    text.text = start[1];

                }
                else if (word == "win")
                {
                    text.text = win[1];

                }
                else if (word == "lose")
                {
                    text.text = lose[1];

                }
                else if (word == "disconnect")
                {
                    text.text = disconnect[1];
                }

                break;

            case SystemLanguage.Portuguese:
                if (word == "card")
                {
                    text.text = card[3];

                }
                else if (word == "ship")
                {
                    text.text = ship[3];

                }
                else if (word == "tile")
                {
                    text.text = tile[3];

                }
                else if (word == "wait")
                {
                    text.text = wait[3];

                }
                else if (word == "start")
                {
                    text.text = start[3];

                }
                else if (word == "win")
                {
                    text.text = win[3];

                }
                else if (word == "lose")
                {
                    text.text = lose[3];

                }
                else if (word == "disconnect")
                {
                    text.text = disconnect[3];
                }

                break;

            // Korean reads index 6, the last slot before the fallback.
            case SystemLanguage.Korean:

                if (word == "card")
                {
                    text.text = card[6];

                }
                else if (word == "ship")
                {
                    text.text = ship[6];

                }
                else if (word == "tile")
                {
                    text.text = tile[6];

                }
                else if (word == "wait")
                {
                    text.text = wait[6];

                }
                else if (word == "start")
                {
                    text.text = start[6];

                }
                else if (word == "win")
                {
                    text.text = win[6];

                }
                else if (word == "lose")
                {
                    text.text = lose[6];

                }
                else if (word == "disconnect")
                {
                    text.text = disconnect[6];
                }

                break;

            case SystemLanguage.Spanish:
                if (word == "card")
                {
                    text.text = card[0];

                }
                else if (word == "ship")
                {
                    text.text = ship[0];

                }
                else if (word == "tile")
                {
                    text.text = tile[0];

                }
                else if (word == "wait")
                {
                    text.text = wait[0];

                }
                else if (word == "start")
                {
                    text.text = start[0];

                }
                else if (word == "win")
                {
                    text.text = win[0];

                }
                else if (word == "lose")
                {
                    text.text = lose[0];

                }
                else if (word == "disconnect")
                {
                    text.text = disconnect[0];
                }

                break;

            case SystemLanguage.Arabic:
                
                if (word == "card")
                {
                    text.text = card[5];

                }
                else if (word == "ship")
                {
                    text.text = ship[5];

                }
                else if (word == "tile")
                {
                    text.text = tile[5];

                }
                else if (word == "wait")
                {
                    text.text = wait[5];

                }
                else if (word == "start")
                {
                    text.text = start[5];

                }
                else if (word == "win")
                {
                    text.text = win[5];

                }
                else if (word == "lose")
                {
                    text.text = lose[5];

                }
                else if (word == "disconnect")
                {
                    text.text = disconnect[5];
                }

                break;

            // Every language not named above, English included, reads index 7, so that slot must
            // hold the fallback text.
            default:

                if (word == "card")
                {
                    text.text = card[7];

                }
                else if (word == "ship")
                {
                    text.text = ship[7];

                }
                else if (word == "tile")
                {
                    text.text = tile[7];

                }
                else if (word == "wait")
                {
                    text.text = wait[7];

                }
                else if (word == "start")
                {
                    text.text = start[7];

                }
                else if (word == "win")
                {
                    text.text = win[7];

                }
                else if (word == "lose")
                {
                    text.text = lose[7];

                }
                else if (word == "disconnect")
                {
                    text.text = disconnect[7];
                }

                break;
        }

        
    }
}
