/*
 * A countdown timer driven by Update polling. startTimer records the current time in milliseconds.
 * Each Update that finds at least m_ms_time elapsed advances that reference by one interval and
 * fires handlerTick while ticks remain. resetTimer arms the counter with m_nb_ticks. Once the
 * counter reaches zero, the next interval fires handlerTick once more, then handlerComplete, and
 * stops the timer. For example, with 2 ticks of 100 ms the callbacks run at about 100, 200 and 300
 * ms, and completion comes at 300.
 */
using UnityEngine;

public class METimer : MonoBehaviour
{
    public int m_ms_time = 100; // en ms
    public int m_nb_ticks = 1; // nb cycle

    public bool m_running = false;
    int m_current_ticks = 0;
    int m_last_tick_time = 0;

    public delegate void onTimerEventTICK(Object METimer);
    public delegate void onTimerEventCOMPLETE(Object METimer);
    public onTimerEventTICK handlerTick = null;
    public onTimerEventCOMPLETE handlerComplete = null;



    // -----------------------------------------------------------------------------
    public METimer()
    {
    }


    // -----------------------------------------------------------------------------
    public METimer(int a_ms_time, int a_nb_ticks)
    {
        m_ms_time = a_ms_time;
        m_nb_ticks = a_nb_ticks;
    }

    // -----------------------------------------------------------------------------
    public void resetTimer()
    {
        // Must run before startTimer to arm the ticks. Without it the counter stays at 0, so the
        // first interval already completes.
        m_current_ticks = m_nb_ticks;
    }

    // -----------------------------------------------------------------------------
    public void startTimer()
    {
        m_last_tick_time = (int)(Time.time * 1000.0f);
        m_running = true;
    }

    // -----------------------------------------------------------------------------
    public void stopTimer()
    {
        m_running = false;
    }

    // -----------------------------------------------------------------------------
    public void Update()
    {
        if (m_running)
        {
            int l_t = (int)(Time.time * 1000.0f); // en ms

            if ((l_t - m_last_tick_time) >= m_ms_time)
            {
                // Advancing the reference by one interval, rather than setting it to now, keeps
                // ticks on a fixed grid. A frame late by several intervals is caught up at one
                // tick per frame.
                m_last_tick_time += m_ms_time;

                if (m_current_ticks > 0)
                {
                    m_current_ticks--;
                    if (handlerTick != null)
                        handlerTick(this);
                }
                else if (m_current_ticks == 0)
                {
                    m_running = false;
                    // Pushing the counter to -1 keeps the zero branch from firing completion
                    // again.
                    m_current_ticks--;
                    if (handlerTick != null)
                        handlerTick(this);

                    if (handlerComplete != null)
                        handlerComplete(this);
                }
            }
        }
    }
}
