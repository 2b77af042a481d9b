/*
 * Shakes the main camera with damped noise for duration seconds. PlayShake, or ticking test (which
 * Update clears), restarts the Shake coroutine. Each frame, the coroutine samples noise on two
 * axes from a random start and scales it by magnitude and damper; at the end it restores the
 * starting position.
 */
using UnityEngine;
using System.Collections;

public class PerlinShake : MonoBehaviour
{
    public bool test = false;
    public float duration = 0.5f;
    public float speed = 1f;
    public float magnitude = 0.1f;

    public void PlayShake()
    {
        StopAllCoroutines();
        StartCoroutine("Shake");
    }

    void Update()
    {
        if (test)
        {
            test = false;
            PlayShake();
        }
    }

    IEnumerator Shake()
    {
        float elapsed = 0.0f;

        Vector3 originalCamPos = Camera.main.transform.position;

        float randomStart = Random.Range(-1000.0f, 1000.0f);

        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;

            float percentComplete = elapsed / duration;
            // Damper stays 1 for the first half, then falls linearly to 0; at 75% done, 2*0.75-1 =
            // 0.5, so damper is 0.5.
            float damper = 1.0f - Mathf.Clamp(2.0f * percentComplete - 1.0f, 0.0f, 1.0f);

            // map noise to [-1, 1]
            float alpha = randomStart + speed * percentComplete;
            float x = Util.Noise.GetNoise(alpha, 0.0, 0d) * 2.0f - 1.0f;
            float y = Util.Noise.GetNoise(0d, alpha, 0d) * 2.0f - 1.0f;

            x *= magnitude * damper;
            y *= magnitude * damper;

            Camera.main.transform.position = new Vector3(x, y, originalCamPos.z);
            
            yield return null;
        }

        Camera.main.transform.position = originalCamPos;
    }
}
