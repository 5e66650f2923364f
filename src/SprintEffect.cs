/*
 * Draws a looping engine flame from a pool of ten sub-flame meshes that each slide backward,
 * shrink and fade, plus an optional sprint stretch along z. StartFlame and StopFlame move m_State
 * between Doing, Stoping and Stopped. Update advances each mesh's timer and sends the mesh back to
 * the origin after each cycle. While stopping, recycled meshes stay hidden, and once all are
 * hidden the state becomes Stopped. StartSprint and StopSprint set the timer that Update uses to
 * grow and shrink sprintScale, which multiplies every mesh's z scale.
 */
using UnityEngine;

public class SprintEffect : MonoBehaviour
{
    const float durationTime = 0.5f;
    const float interval = 0.2f;
    const float speed = 0.5f;

    const float startAlpha = 0.3f;
    const float endAlpha = 0;

    const float startScale = 1f;
    const float endScale = 0.7f;

    const float sprintStartTime = 0.3f;
    const float sprintStartAlpha = 0.5f;
    const float sprintEndTime = 0.1f;
    const float sprintScaleMax = 2;

    public Color color;
    public GameObject subFlameProto;
    public GameObject SprintProto;
    private GameObject[] subFlames;
    private GameObject sprintFlame;

    public enum State
    {
        Doing,
        Stoping,
        Stopped,
    }
    public State m_State = State.Stopped;
    float[] subTimers;
    float sprintTimer;
    float sprintDuration;
    bool sprint;
    float sprintScale=1f;

    void Awake()
    {
        subFlames = new GameObject[10];
        subTimers = new float[10];

        for (int i = 0; i < subFlames.Length; i++)
        {
            subFlames[i] = GameObject.Instantiate(subFlameProto);
            subFlames[i].transform.SetParent(transform);
            subFlames[i].name = subFlameProto.name + i;
            // Reading .material gives each mesh its own material copy, so one mesh's alpha change
            // does not affect the others.
            subFlames[i].GetComponent<MeshRenderer>().material.color = color;
            subFlames[i].transform.localPosition = Vector3.zero;
            subFlames[i].GetComponent<MeshRenderer>().enabled = false;
        }
        m_State = State.Stopped;
    }

    void Update()
    {
        if (sprint)
        {
            // The scale climbs toward 2 at 1 / 0.3 per second, so from 1 it reaches 2 in 0.3 s,
            // and it is held there until the sprint ends. Afterwards it returns to 1 at 10 per
            // second, taking 0.1 s.
            if (sprintTimer < sprintStartTime)
            {
                sprintScale = Mathf.MoveTowards(sprintScale, sprintScaleMax, Time.deltaTime / sprintStartTime);
            }
            else
            {
                sprintScale = sprintScaleMax;
            }
            sprintTimer += Time.deltaTime;
            if (sprintTimer > sprintDuration)
            {
                sprint = false;
                sprintTimer = sprintDuration=0;
            }
        }
        else
        {
            sprintScale = Mathf.MoveTowards(sprintScale, 1f, Time.deltaTime / sprintEndTime);
        }

        //重叠向后移动
        if (m_State != State.Stopped)
        {
            for (int i = 0; i < subFlames.Length; i++)
            {
                subTimers[i] += Time.deltaTime;
                // A negative timer means the mesh is still waiting for its staggered start. Once
                // stopping has begun, meshes are not shown again.
                if (subTimers[i] > 0)
                {
                    if (!subFlames[i].GetComponent<MeshRenderer>().enabled&&m_State!=State.Stoping)
                    {
                        subFlames[i].GetComponent<MeshRenderer>().enabled = true;
                    }
                }
                if (subTimers[i] < 0)
                {
                    continue;
                }

                // At the end of its 0.5 s cycle a mesh returns to the origin at alpha 0.3. While
                // stopping, it is hidden there instead of starting another visible cycle.
                if (subTimers[i] > durationTime)
                {
                    subFlames[i].transform.localPosition = Vector3.zero;
                    subFlames[i].transform.localScale = new Vector3(1, 1, sprintScale * startScale);
                    Color tempColor = color;
                    tempColor.a = startAlpha;
                    subFlames[i].GetComponent<MeshRenderer>().material.color = tempColor;
                    if (m_State == State.Stoping)
                    {//stop emitting
                        subFlames[i].GetComponent<MeshRenderer>().enabled = false;
                    }
                    subTimers[i] = 0;
                }
                else
                {
                    Color tempColor = color;
                    // Halfway through, at 0.25 s, alpha is 0.15 and the x scale is 0.85, and the
                    // mesh has moved 0.125 units back.
                    tempColor.a = Mathf.Lerp(startAlpha, endAlpha, subTimers[i] / durationTime);
                    float scale = Mathf.Lerp(startScale, endScale, subTimers[i] / durationTime);
                    subFlames[i].transform.localPosition += Vector3.back * speed * Time.deltaTime;
                    subFlames[i].transform.localScale = new Vector3(scale, 1, sprintScale * scale);
                    subFlames[i].GetComponent<MeshRenderer>().material.color = tempColor;
                }
            }
        }
        //判断是否产生完
        if (m_State == State.Stoping)
        {
            bool stop = true;
            for (int i = 0; i < subFlames.Length; i++)
            {
                if (subFlames[i].GetComponent<MeshRenderer>().enabled)
                {
                    stop = false;
                    break;
                }
            }
            if (stop)
            {
                m_State = State.Stopped;
            }
        }
    }

    public void StopFlame()
    {
        // Calling this from Stopped or Stoping has no effect.
        if (m_State == State.Doing)
        {
            m_State = State.Stoping;
        }
    }
    public void StartFlame()
    {
        if (m_State == State.Stopped)
        {
            for (int i = 0; i < subFlames.Length; i++)
            {
                // Mesh i starts i × 0.2 s later; for example, mesh 3 first shows after 0.6 s.
                subTimers[i] = -i * interval;
                subFlames[i].transform.localPosition = Vector3.zero;
                subFlames[i].transform.localScale = new Vector3(1, 1, sprintScale * startScale);
                subFlames[i].GetComponent<MeshRenderer>().enabled = false;
            }
            m_State = State.Doing;
        }
        else if (m_State == State.Stoping)
        {
            // Resuming from Stoping keeps the current positions and timers. Hidden meshes reappear
            // on their next frame with a positive timer.
            m_State = State.Doing;
        }
    }

    public void StartSprint(float duration = durationTime)
    {
        sprintDuration = duration;
        sprintTimer = 0;
        sprint = true;
        // Starts the stretch from 1.
        sprintScale = startScale;
    }

    public void StopSprint()
    {
        sprint = false;
        sprintTimer = sprintDuration = 0;
    }
}
