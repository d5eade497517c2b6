/*
 * Sweeps an EKG trace between markers at x 0 and 10: 1.25 s in it is at 2.5, and after MoveStop it
 * ends the sweep and rests at 0. Tests run serially because PlayerLoop and Time are static.
 */
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class EkgTests
{
	[Fact]
	public void SweepsOnceASecondAndAfterStopFinishesTheSweepAtTheStart ()
	{
		PlayerLoop.Clear();
		EKG ekg = new GameObject("EKG").AddComponent<EKG>();
		ekg._MarkerStart = new GameObject("MarkerStart").transform;
		ekg._MarkerEnd = new GameObject("MarkerEnd").transform;
		ekg._MarkerEnd.position = new Vector3(10, 0, 0);
		ekg.MoveStart();
		PlayerLoop.Run(0.5F);
		Assert.Equal(5, ekg.transform.position.x);
		PlayerLoop.Run(0.75F);
		Assert.Equal(2.5F, ekg.transform.position.x);

		ekg.MoveStop();
		PlayerLoop.Run(0.5F);
		Assert.Equal(7.5F, ekg.transform.position.x);
		PlayerLoop.Run(1);
		Assert.Equal(0, ekg.transform.position.x);
	}
}
