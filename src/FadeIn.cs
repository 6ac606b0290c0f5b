/*
 * Plays an ending sequence on the first frame it is enabled. It stops the player's Movement,
 * starts coroutines that drop the object named turtle, fade the music out over about a second and
 * reveal the text, and fades the image in over ten unscaled seconds. It then disables itself, so
 * Update runs once while the coroutines keep going.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FadeIn : MonoBehaviour
{
    public Image image;
    public Text wereWorld, thanksForPlaying;
    public GameObject turtle;
    public AudioSource music;

	// Use this for initialization
	void Update () {
        turtle = GameObject.Find("turtle");


        var movement = Game.player.GetComponent<Movement>();
        movement.enabled = false;

        StartCoroutine(DropTurtle());
        StartCoroutine(FadeMusic());

        thanksForPlaying.canvasRenderer.SetAlpha(0);
        wereWorld.canvasRenderer.SetAlpha(0);
        image.canvasRenderer.SetAlpha(0);
        image.CrossFadeAlpha(1, 10, true);
        StartCoroutine(DelayedText());
        enabled = false;
	}

    IEnumerator DropTurtle()
    {
        float t = 0;
        while (t < 10)
        {
            // The downward move grows with elapsed time, so the fall speeds up over its ten
            // seconds.
            turtle.transform.Translate(0, -t * 0.1f, 0);
            yield return new WaitForEndOfFrame();
            t += Time.deltaTime;
        }
    }

    IEnumerator FadeMusic()
    {
        float t = 1;
        while (t > 0)
        {
            music.volume = t;
            yield return new WaitForEndOfFrame();
            t -= Time.deltaTime;
        }
    }

    IEnumerator DelayedText()
    {
        // Realtime waits put the first text at 9 seconds and the second at 12 seconds, regardless
        // of time scale.
        yield return new WaitForSecondsRealtime(9);
        wereWorld.CrossFadeAlpha(1, 1, true);
        yield return new WaitForSecondsRealtime(3);
        thanksForPlaying.CrossFadeAlpha(1, 1, true);

    }
}
