using UnityEngine;
using Xunit;

public class CameraTests : GameTest
{
	[Fact]
	public void Job13_CamerasFitTheScreenAndTheViewport()
	{
		var scene = new Scene();
		Assert.Equal(5.5f, scene.camera.orthographicSize);
		// 800 pixels over 11 units: 1.01 units are 73.4 pixels, snapped to 73.
		Assert.Equal(73 * 11 / 800f, FixedWidthCamera.PixelPerfect(1.01f), 5);
		Assert.Equal(new Rect(0, 50 / 800f, 1, 750 / 800f), scene.uiCamera.rect);
		Assert.Equal(750 / 800f, scene.uiCamera.orthographicSize, 4);
	}
}
