/// <summary>
/// Static table of six lane centres and directions. Init must run before use; it sets centres 3
/// apart, except 3.35 across the middle, with lanes 0–2 Backward and 3–5 Forward.
/// </summary>
internal class RoadLines
{
	public enum State
	{
		Forward = 0,
		Backward,
        Invalid,
	}

	public const float Width = 3.0f;
	public const int Count = 6;

    public static float[] xPosition = new float[Count];
    public static State[] state = new State[Count];

	public static void Init()
	{
		xPosition[0] = -7.675f;
		xPosition[1] = -4.675f;
		xPosition[2] = -1.675f;
        xPosition[3] = 1.675f;
		xPosition[4] = 4.675f;
		xPosition[5] = 7.675f;
		
		state[0] = State.Backward;
		state[1] = State.Backward;
        state[2] = State.Backward;
		state[3] = State.Forward;
		state[4] = State.Forward;
		state[5] = State.Forward;
	}
}
