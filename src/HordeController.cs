/*
 * Manages the horde runners that are its children. It starts each runner's state machine and hides
 * it, shows and configures the runners on stage setup or hides them all, and hides them again on
 * end-of-play messages. Speeds come from hordeDist divided by the stage's time-to-reach, scaled by
 * a rotating table that also gives each runner its tackled rotation. The controller also hands out
 * rising tackle heights so successive tacklers stack. A tackled flag keeps OnReset and OnNoBalls
 * from hiding the runners.
 */
using System;
using UnityEngine;

public class HordeController : MonoBehaviour
{
    protected float tackleY;
    protected bool playerTackled;

	/// <summary>
	/// Each child must carry a HordeAnim. Its machine is created before the child is deactivated,
	/// so it exists while hidden.
	/// </summary>
	void Start ()
	{
        for (int i = 0; i < transform.childCount; ++i)
        {
            GameObject go = transform.GetChild(i).gameObject;
            go.GetComponent<HordeAnim>().OnStart();

            transform.GetChild(i).gameObject.SetActive(false);
        }
	}

    /// <summary>
    /// Heights only grow between setups; OnSetup resets them to 0.
    /// </summary>
    public float GetTackleY()
    {
        tackleY += 0.16f;
        return tackleY;
    }

    private void OnSetup(StageInfo kStageInfo)
    {
        playerTackled = false;;
        tackleY = 0.0f;
        
        // A zero or negative time-to-reach means no horde, so every runner is hidden.
        if ( kStageInfo.HordeTimeToReach > 0.0f )
        {
            // For example, a time of 3 gives 15 / 3 = 5 units per second, so the scaled speeds are
            // 4, 4.25, 4.625 and 5.
            float horse_speed = HordeAnim.hordeDist / kStageInfo.HordeTimeToReach;

            float[] speed_scales = new float[]
            {
                0.8f,
                0.85f,
                0.925f,
                1.0f
            };

            // The index starts at random and then advances per child, wrapping at four. Each
            // runner gets a matching speed and rotation pair, and pairs repeat past four children.
            int spi = UnityEngine.Random.Range(0, speed_scales.Length);

            Quaternion[] tackle_rots = new Quaternion[]
            {
                Quaternion.AngleAxis(95.0f, Vector3.up),
                Quaternion.AngleAxis(125.0f, Vector3.up),
                Quaternion.AngleAxis(145.0f, Vector3.up),
                Quaternion.AngleAxis(110.0f, Vector3.up)
            };

            for (int i = 0; i < transform.childCount; ++i)
            {
                GameObject go = transform.GetChild(i).gameObject;
                go.SetActive(true);

                HordeAnim ha = go.GetComponent<HordeAnim>();
                ha.SetSpeed(horse_speed * speed_scales[spi]);
                ha.SetTackledRot(tackle_rots[spi]);
                ha.Place(kStageInfo.PlayerPosition);
                ha.HideBallAnimated();

                ++spi;

                if (spi >= speed_scales.Length)
                    spi = 0;
            }
        }
        else
        {
            for (int i = 0; i < transform.childCount; ++i)
            {
                GameObject go = transform.GetChild(i).gameObject;
                go.SetActive(false);
            }
        }
    }

    void OnReset()
    {
        // After a tackle, the runners stay visible through the reset.
        if (!playerTackled)
        {
            for (int i = 0; i < transform.childCount; ++i)
            {
                GameObject go = transform.GetChild(i).gameObject;
                go.SetActive(false);
            }
        }
    }

    void OnPlayerTackled()
    {
        // Set only here and cleared only in OnSetup.
        playerTackled = true;
    }

    /// <summary>
    /// Finishing, timeout and the half-time cut scene hide the runners whether or not a tackle
    /// happened.
    /// </summary>
    void OnFinished()
    {

        for (int i = 0; i < transform.childCount; ++i)
        {
            GameObject go = transform.GetChild(i).gameObject;
            go.SetActive(false);
        }
        
    }

    void OnNoBalls()
    {
        if (!playerTackled)
        {
            for (int i = 0; i < transform.childCount; ++i)
            {
                GameObject go = transform.GetChild(i).gameObject;
                go.SetActive(false);
            }
        }
    }

    void OnTimeout()
    {
        for (int i = 0; i < transform.childCount; ++i)
        {
            GameObject go = transform.GetChild(i).gameObject;
            go.SetActive(false);
        }
    }

    void OnHalfTimeCutScene()
    {
        

        for (int i = 0; i < transform.childCount; ++i)
        {
            GameObject go = transform.GetChild(i).gameObject;
            go.SetActive(false);
        }
    }
}
