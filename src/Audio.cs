using UnityEngine;

/// <summary>
/// Plays the named sound at a volume on a source of its own, which is returned so a caller can stop it.
/// </summary>
public class Audio : MonoBehaviour
{
    public static Audio instance;
    public AudioClip[] Sounds;

    void Awake()
    {
        instance = this;
    }

    public AudioSource playSound(string name, float volume = 1f)
    {
        AudioSource source = gameObject.AddComponent<AudioSource>();
        source.clip = System.Array.Find(Sounds, s => s.name == name);
        source.volume = volume;
        source.Play();
        Destroy(source, 3f);
        return source;
    }
}
