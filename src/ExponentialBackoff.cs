using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Produces random, growing retry waits. Each Backoff coroutine waits a random time within 50%
/// either side of the current interval, then multiplies the interval by 1.5, capped at 20 seconds.
/// Reset sets the interval back to 0.5.
/// </summary>
public class ExponentialBackoff
{
	const float backoffMultiplier = 1.5f;
	const float backoffRandomizationFactor = 0.5f;
	const float backoffInitialInterval = 0.5f;
	const float backOffMaxInterval = 20f;
	float retryInterval = backoffInitialInterval;

	public void Reset()
	{
		retryInterval = backoffInitialInterval;
	}

	public IEnumerator Backoff()
	{
		float delta = backoffRandomizationFactor * retryInterval;
		float delay = UnityEngine.Random.Range(retryInterval - delta, retryInterval + delta);
		Debug.LogFormat ("Retry after {0:0.000}s", delay);
		
        yield return new WaitForSeconds(delay);
        
        // The interval runs 0.5, 0.75, 1.125 and so on; once it reaches 13.33 or more, the next
        // value is 20.
        if (retryInterval >= backOffMaxInterval / backoffMultiplier)
        {
            retryInterval = backOffMaxInterval;
        }
        else
        {
            retryInterval *= backoffMultiplier;
        }	
	}
}
