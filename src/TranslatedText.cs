using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Translates text and textmeshes
/// </summary>
public class TranslatedText : MonoBehaviour
{
    public string id;

    // Start is called before the first frame update
    void Start()
    {
        //can be Text (Ui)
        var t = GetComponent<Text>();
        // Both checks run, so an object with a Text and a TextMesh gets the same translated string
        // on each.
        if (t != null)
            t.text = StreamData.T(id);

        //or normal TextMesh
        var t2 = GetComponent<TextMesh>();
        if (t2 != null)
            t2.text = StreamData.T(id);
    }
}
