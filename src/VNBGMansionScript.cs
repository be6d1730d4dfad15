/*
 * action_1 plays the ghost light's CurveTweenAlpha and then calls changeState(0) right away.
 * mainFlash repeats the main light tween and waits the tween's duration plus two seconds between
 * runs.
 */
using UnityEngine;
using System.Collections;
public class VNBGMansionScript : VNBackgroundControl
{
    [SerializeField]
    CurveTweenAlpha mainLight;

    [SerializeField]
    CurveTweenAlpha ghostLight;

    [SerializeField]
    GameObject m_rainParticle;

    public override void changeState(int state)
    {
        if (state != m_state)
        {
            base.changeState(state);
        }

        switch (state)
        {
            case 1: //Ghost fade-in state
                ghostLight.Play();

                // Runs in the same call right after Play; state 0 has no case in the switch.
                changeState(0);
                break;
        }
    }

    void Start()
    {
    }

    public override void action_1()
    {
        changeState(1);
    }

    IEnumerator mainFlash()
    {
        while (true)
        {
            mainLight.Play();
            yield return new WaitForSeconds(mainLight.duration + 2);
        }
    }
}
