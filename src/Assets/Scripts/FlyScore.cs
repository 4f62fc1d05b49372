/*
 * Shows a floating "+N" score label. SetScore writes the text, registers the label's transform and
 * starts a one-second coroutine. The coroutine raises the label and fades it out, then destroys
 * this whole object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FlyScore : MonoBehaviour {

    public Text scoreTxt;
    /// <summary>
    /// Transforms moved by FlyAway. The list is created in Awake so SetScore can add to it even
    /// before Start runs.
    /// </summary>
    private List<Transform> scores;
    public GameObject scoreNumber;

    // Use this for initialization
    void Awake () {
        scores = new List<Transform>();
    }
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {

    }

    public void SetScore(int score)
    {
        // For example, a score of 15 gives "+15".
        scoreTxt.text = "+" + score + string.Empty;
        scores.Add(scoreTxt.transform);
        StartCoroutine(FlyAway(1));
    }

    public void DestroyFlyScore()
    {
    }

    IEnumerator FlyAway(float time)
    {
        float dur = 0;
        List<Vector3> tars = new List<Vector3>();
        List<Vector3> srcs = new List<Vector3>();
        float a = 1;
        for (int i = 0; i < scores.Count; i++)
        {
            srcs.Add(new Vector3(scores[i].position.x, scores[i].position.y, scores[i].position.z));
            // The target sits above the start by the label's rect height divided by 100, so a
            // 50-unit-tall rect rises 0.5 world units.
            tars.Add(new Vector3(scores[i].position.x, scores[i].position.y + scoreTxt.rectTransform.rect.height / 100, scores[i].position.z));
        }
        while (dur < time)
        {
            dur += Time.deltaTime;
            for (int i = 0; i < scores.Count; i++)
            {
                // On the last frame dur/time can pass 1, but Vector3.Lerp clamps t to the 0–1
                // range.
                scores[i].position = Vector3.Lerp(srcs[i], tars[i], dur / time);
                a = Mathf.Lerp(1, 0, dur / time);
                scoreTxt.color = new Color(scoreTxt.color.r, scoreTxt.color.g, scoreTxt.color.b, a);
            }

            yield return null;
        }
        // Snaps to the exact end position and zero alpha, because the last frame's step may not
        // land on them.
        for (int i = 0; i < scores.Count; i++)
        {
            scores[i].position = tars[i];
            scoreTxt.color = new Color(scoreTxt.color.r, scoreTxt.color.g, scoreTxt.color.b, 0);
        }
        yield return null;

        // Destroys the host object, so each instance shows a single score.
        Destroy(gameObject);
    }

}
