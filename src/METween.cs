using UnityEngine;

/// <summary>
/// Description : Create a tween from edit params
/// </summary>
public class METween
{
	/// <summary>
	/// Private Member
	/// Start the tween at this time
	/// </summary>
	private float m_start;

	/// <summary>
	/// Private Member
	/// Current duration of the tween 
	/// </summary>
	private float m_duration;
	
	/// <summary>
	/// Private Member
	/// Used if no curve are given to the tween
	/// Start to go from this value 
	/// </summary>
	private float m_startValue;
	
	/// <summary>
	/// Private Member
	/// Used if no curve are given to the tween
	/// End to this value
	/// </summary>
	private float m_endValue;
	
	/// <summary>
	/// The curve that define the tween
	/// </summary>
	private AnimationCurve m_curve;
	
	/// <summary>
	/// Private member
	/// Used if the curve are read backward
	/// </summary>
	private bool m_reverse;
	
	/// <summary>
	/// Private member
	/// When the tween reached the end once, set to true
	/// </summary>
	private bool m_endReached;

	/// <summary>
	/// Initializes a new instance of the <see cref="METween"/> class.
	/// </summary>
	/// <param name='a_duration'>
	/// Duration of the tween in second
	/// </param>
	/// <param name='a_startValue'>
	/// Start value of the tween
	/// </param>
	/// <param name='a_endValue'>
	/// End vale of the tween
	/// </param>
	/// <seealso cref="METween(AnimationCurve,bool,float)"/>
	public METween(float a_duration = 1, float a_startValue = 0.0f, float a_endValue = 1)
	{
	    m_startValue = a_startValue;
	    m_endValue = a_endValue;
	    m_duration = a_duration;
	    m_start = Time.time;
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="METween"/> class.
	/// The duration of the animation is taken from the curve
	/// The curve need at least two key
	/// </summary>
	/// <param name='a_curve'>
	/// The curve used to animate
	/// </param>
	/// <param name='a_reverse'>
	/// If true, the animation will be read backward
	/// </param>
	/// <param name='a_delay'>
	/// Delay in second before the tween starts
	/// </param>
	/// <seealso cref="METween(float,float,float)"/>
	public METween(AnimationCurve a_curve, bool a_reverse = false, float a_delay = 0)
	{
	    // The duration comes from the last key, so fewer than two keys cannot give a span to
	    // animate.
	    if (a_curve == null || a_curve.keys.Length < 2)
	    {
	        Debug.LogError("[METween] Bad curve given");
	        // Returning here leaves no curve set, so Value falls back to the numeric path with the
	        // default fields.
	        return;
	    }
	
	    m_curve = a_curve;
	    // The curve's last key time becomes the duration, e.g. keys at 0 and 1.5 give 1.5 seconds.
	    m_duration = a_curve.keys[a_curve.keys.Length - 1].time;
	    m_reverse = a_reverse;
	    // A positive delay puts the start in the future, so Value holds the first point until
	    // then.
	    m_start = Time.time + a_delay;
	}
	
	/// <summary>
	/// Gets the start time of the tween
	/// </summary>
	public float StartTime
	{
	    get
	    {
	        return m_start;
	    }
	}

	/// <summary>
	/// Gets the end time of the tween
	/// </summary>
	public float EndTime
	{
	    get
	    {
	        // The end time includes any delay, because the start already does.
	        return m_start + m_duration;
	    }
	}
	
	/// <summary>
	/// Restart the tween
	/// </summary>
	public void Restart()
	{
	    this.m_endReached = false;
	    // Restarting counts from now, so any delay given to the constructor is not applied again.
	    this.m_start = Time.time;
	}
	
	/// <summary>
	/// Gets the value of the tweening at the current tiem
	/// </summary>
	public float Value
	{
	    get
	    {
	        // Time is normalised and clamped to 0..1, e.g. started at 10 s with duration 2, at 11
	        // s it gives 0.5 and past 12 s it stays 1.
	        var time = Mathf.InverseLerp(m_start, m_start + m_duration, Time.time);
	        // A curve is present only when the curve constructor accepted it; otherwise the start
	        // and end values are used.
	        if (m_curve != null)
	        {
	            // The curve is evaluated at the elapsed time in its own seconds.
	            time *= m_duration;
	            if (m_reverse)
	                time = m_duration - time;
	
	            return m_curve.Evaluate(time);
	        }
	        // Example: start 0, end 1, normalised time 0.5 gives 0.5; before the start time it
	        // returns the start value.
	        return Mathf.Lerp(m_startValue, m_endValue, time);
	    }
	}

	/// <summary>
	/// If true, that's the reached has been done
	/// </summary>
	public bool IsFinished
	{
	    get
	    {
            if (!m_endReached)
            {
                // Once true it stays true until Restart, even if the time is checked again later.
                m_endReached = Time.time > m_start + m_duration;
            }
	        return m_endReached;
	    }
	}
}
