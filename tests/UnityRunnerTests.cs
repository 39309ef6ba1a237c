// UnityRunner on the Unity stand-in's frame loop: runs queued actions on the next frames.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class UnityRunnerTests
{
	[Fact]
	public void QueuedActionsRunOnePerFrameInOrder()
	{
		Host.Reset();
		List<string> ran = new List<string>();

		UnityRunner.Instance.QueueAction(() => ran.Add("first"));
		UnityRunner.Instance.QueueAction(() => ran.Add("second"));
		Assert.Empty(ran);

		Host.RunFrames(1);
		Assert.Equal(new[] { "first" }, ran);
		Host.RunFrames(1);
		Assert.Equal(new[] { "first", "second" }, ran);
	}
}
