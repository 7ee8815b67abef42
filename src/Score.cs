using System;

// One score queued for posting to the tracking server (type 1 when a continue was used).
// A class, so the queue removes the exact entry that was posted.
public class Score
{
	public int value;
	public int type;
	public DateTime timestamp;

	public Score(int value, int type, DateTime timestamp)
	{
		this.value = value;
		this.type = type;
		this.timestamp = timestamp;
	}
}
