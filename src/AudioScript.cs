/*
 * Keeps one persistent music source across scenes and lets the player toggle its mute with the M
 * key or a click. It also swaps the speaker icon when on and off sprites are set.
 */
using UnityEngine;
using UnityEngine.UI;

public class AudioScript : MonoBehaviour
{
    public Sprite on;
    public Sprite off;
    public static AudioSource source = null;
    public AudioSource source_;

    private void Awake()
    {
        // The first instance survives scene loads and owns the shared source. Any later copy, such
        // as one in a reloaded scene, destroys itself.
        if (source == null)
        {
            DontDestroyOnLoad(gameObject);
            source = source_;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.M))
        {
            toggle();
        }
    }
   
    void OnMouseDown()
    {
        toggle();
    }

    private void toggle()
    {
        // Mutes the shared static source, not this object's own source_.
        source.mute = !source.mute;

        if (off != null && on != null)
        {
            if (source.mute)
            {
                GetComponentInChildren<Image>().sprite = off;
            }
            else
            {
                GetComponentInChildren<Image>().sprite = on;
            }
        }
    }
}
