/*
 * Drives a launched game through text scripts and checks the text it gives back. Each test builds
 * a Launch from a new save, sends Launch.Do lines such as frames, tap, key, swipe and show, and
 * matches the returned output. Values reads the bracketed numbers after a label out of that
 * output. Some tests also call game components by name through the dynamic objects that
 * Launch.Component returns, or through Launch.Run.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>Jobs 18, 19, 24-32: the views, the orbit and the components on the frame loop.</summary>
public class ComponentTests
{
    /// <summary>
    /// Only the first match of the label is read, so callers cut the output with Substring to reach
    /// a later object; groups that are absent stay 0. For example "position (-1.50, 24.80, -74.90)"
    /// gives {-1.5, 24.8, -74.9, 0}, and the invariant culture keeps the point as the decimal
    /// separator on any locale.
    /// </summary>
    static float[] Values(string output, string label)
    {
        Match m = Regex.Match(output, label + @" ?\(([-\d.]+), ([-\d.]+)(?:, ([-\d.]+))?(?:, ([-\d.]+))?\)");
        Assert.True(m.Success, label + " not in " + output);
        var values = new float[4];
        for (int i = 0; i < 4; i++)
            if (m.Groups[i + 1].Success) values[i] = float.Parse(m.Groups[i + 1].Value, CultureInfo.InvariantCulture);
        return values;
    }

    static Launch Started(params string[] options)
    {
        // Every test starts here, so any change to this opening sequence shifts the frame counts
        // that later assertions depend on.
        var launch = new Launch(Launch.NewSave(), options);
        launch.Do("frames 2\ntap auth_none_button\nframes 2");
        return launch;
    }

    [Fact]
    public void ViewsMoveTheCameraFadeTheWallsAndComeBackToTheOrbit()
    {
        Launch launch = Started();
        dynamic mover = launch.Component("mainCameraOwner", "FromTo");
        // Fourteen frames into the move, the camera's height must lie between 1 and 24, short of
        // the home view's 24.80, and the wall's red channel must be neither black nor white, so
        // the fade is caught partway.
        string halfway = launch.Do("key H\nframes 14\nshow mainCameraOwner\nshow homeWall");
        Assert.True(mover.IsScrolling());
        Assert.InRange(Values(halfway, "position")[1], 1f, 24f);
        Assert.InRange(Values(halfway, "_Color RGBA")[0], 0.01f, 0.99f);

        string home = launch.Do("frames 50\nshow mainCameraOwner\nshow homeWall\nshow home_panel\nshow gameplay_canvas\nshow");
        Assert.False(mover.IsScrolling());
        Assert.Contains("position (-1.50, 24.80, -74.90) rotation (352.70, 182.01, 0.00)", home);
        Assert.Contains("CameraController: yaw_object mainCameraOwner, pitch_object pitch_object, enabled False", home);
        Assert.Contains("_Color RGBA(1.000, 1.000, 1.000, 1.000)", home);
        Assert.Contains("home_panel: active True", home);
        Assert.Contains("share_button: button", home);
        Assert.Contains("gameplay_canvas: active False", home);

        string floor = launch.Do("key H\nframes 35\nshow mainCameraOwner\nshow homeWall\nshow gameplay_canvas");
        Assert.Contains("position (0.00, 0.00, 0.00)", floor);
        // The Substring starts at the controller's line, so an earlier "enabled" in the output
        // cannot satisfy the check.
        Assert.Contains("enabled True", floor.Substring(floor.IndexOf("CameraController")));
        Assert.Contains("_Color RGBA(0.000, 0.000, 0.000, 1.000)", floor);
        Assert.Contains("gameplay_canvas: active True", floor);

        string exit = launch.Do("key Escape\nframes 35\nshow mainCameraOwner\nshow exit_panel");
        Assert.Contains("position (-82.60, 24.70, -84.00) rotation (353.00, 171.99, 0.00)", exit);
        Assert.Contains("exit_panel: active True", exit);
    }

    [Fact]
    public void OrbitTurnsWithADragInTheMiddleBandKeepsPitchWithinSixtyAndIdles()
    {
        Launch launch = Started();
        // A 200-pixel drag to the right at height 1000, inside the middle band, must add exactly
        // 18 degrees of yaw, to two decimal places.
        string turned = launch.Do("swipe 500 1000 700 1000 10\nshow mainCameraOwner");
        Assert.Equal(18f, Values(turned, "rotation")[1], 2);
        string pitched = launch.Do("swipe 500 1600 500 600 10\nshow pitch_object");
        Assert.Equal(60f, Values(pitched, "rotation")[0], 2);
        Assert.Contains("text_mesh_rounds: \"Rounds 0\"", launch.Do("show"));

        Launch idle = Started();
        // Yaw is still 0 after 140 idle frames and has turned 1 to 2 degrees by 60 frames later,
        // so the idle turn begins between those two readings.
        float before = Values(idle.Do("frames 140\nshow mainCameraOwner"), "rotation")[1];
        float after = Values(idle.Do("frames 60\nshow mainCameraOwner"), "rotation")[1];
        Assert.Equal(0f, before);
        Assert.InRange(after, 1f, 2f);
    }

    [Fact]
    public void ShakeMovesTheCameraAndBringsItBackToRest()
    {
        Launch launch = Started();
        string shaking = launch.Do("key Q\nshow pitch_object");
        Assert.Contains("shake 4.8", shaking);
        // The regex takes the bracket after the first "position" in the output; it must differ
        // from the rest position while the 4.8 shake runs, and it must equal that position again
        // 40 frames later.
        Assert.NotEqual("(0.00, 0.00, -2.77)", Regex.Match(shaking, @"position (\([^)]*\))").Groups[1].Value);
        Assert.Contains("position (0.00, 0.00, -2.77)", launch.Do("frames 40\nshow pitch_object"));
    }

    [Fact]
    public void FloatingGuiPulsesTheScaleBetweenItsTwoSizes()
    {
        Launch launch = Started();
        float grown = Values(launch.Do("frames 30\nshow finger_text_tutorial"), "scale")[0];
        float shrunk = Values(launch.Do("frames 30\nshow finger_text_tutorial"), "scale")[0];
        Assert.InRange(grown, 1.05f, 1.1f);
        Assert.InRange(shrunk, 0.9f, 0.95f);
    }

    [Fact]
    public void FingerTutorialIsHiddenForASecondThenSlidesInFading()
    {
        Launch launch = Started();
        // Counting Started's four frames, the image is still disabled at frame 24. At the 30
        // frames a second the HUD test expects, Time.Advance makes that 0.8 s, inside the hidden
        // second. The next read, at frame 49 (about 1.63 s), finds the image sliding, with x
        // inside ±299, y at 200 and alpha partway.
        Assert.Contains("Image: sprite finger 128x128, fillAmount 1, color RGBA(1.000, 1.000, 1.000, 1.000), enabled False", launch.Do("frames 20\nshow finger_tutorial"));
        string sliding = launch.Do("frames 25\nshow finger_tutorial");
        Assert.Contains("enabled True", sliding);
        Assert.InRange(Values(sliding, "anchoredPosition")[0], -299f, 299f);
        Assert.Equal(200f, Values(sliding, "anchoredPosition")[1]);
        Assert.InRange(Values(sliding, "color RGBA")[3], 0.1f, 0.9f);
    }

    [Fact]
    public void HudDrawsTheFramesPerSecondAtTheCappedRate()
    {
        Launch launch = Started();
        Assert.Contains("[gui] 30.00 FPS", launch.Do("frames 40\nshow"));
    }

    [Fact]
    public void SceneComponentsRunOnTheFrameLoop()
    {
        Launch launch = Started();
        launch.Do("swipe 100 300 1000 300 6\nframes 10");
        string shown = launch.Do("show gear\nshow spinner_shadow\nshow spinnerOwner\nshow scoreboard\nshow clouds\nshow coin_icon");
        Assert.NotEqual(0f, Values(shown.Substring(shown.IndexOf("gear:")), "rotation")[2]);
        Assert.Equal(Values(shown.Substring(shown.IndexOf("spinner_shadow:")), "rotation")[1], Values(shown.Substring(shown.IndexOf("spinnerOwner:")), "rotation")[1], 1);
        float[] facing = Values(shown.Substring(shown.IndexOf("scoreboard:")), "rotation");
        Assert.Equal(19.1f, facing[0], 1);
        Assert.Equal(180f, facing[1], 1);
        Assert.InRange(Values(shown.Substring(shown.IndexOf("clouds:")), "rotation")[1], 1f, 3f);
        string firstSprite = Regex.Match(shown, @"sprite (coin_\d)").Groups[1].Value;
        Assert.NotEqual(firstSprite, Regex.Match(launch.Do("frames 5\nshow coin_icon"), @"sprite (coin_\d)").Groups[1].Value);

        dynamic mortal = launch.Component("clouds", "SimpleTransformation");
        // SetAsMortal(0.5f) runs through Launch.Run on the dynamic component. At 30 frames a
        // second the clouds are still present after 10 frames (0.33 s) and gone after 20 (0.67 s),
        // which brackets the half second.
        launch.Run(() => mortal.SetAsMortal(0.5f));
        Assert.Contains("clouds: active", launch.Do("frames 10\nshow clouds"));
        Assert.Contains("there is no such object", launch.Do("frames 10\nshow clouds"));
    }

    [Fact]
    public void NeonGlowsKeepTheirColourAndPulseTheAlpha()
    {
        Launch launch = Started();
        string shown = launch.Do("frames 3\nshow neon_sign\nshow neon_sprite\nshow neon_image");
        float[] tint = Values(shown, "_TintColor RGBA");
        // Exact equality holds because show prints three decimals, and float.Parse of "0.200"
        // gives the same float as the literal 0.2f. Only alpha gets a range, because it pulses.
        Assert.Equal(new[] { 1f, 0.2f, 0.8f }, new[] { tint[0], tint[1], tint[2] });
        Assert.InRange(tint[3], 0.5f, 1f);
        float[] sprite = Values(shown.Substring(shown.IndexOf("SpriteRenderer")), "color RGBA");
        Assert.Equal(new[] { 0.2f, 0.8f, 1f }, new[] { sprite[0], sprite[1], sprite[2] });
        Assert.InRange(sprite[3], 0.5f, 1f);
        float[] image = Values(shown.Substring(shown.IndexOf("neon_image")), "color RGBA");
        Assert.Equal(new[] { 1f, 0.9f, 0.1f }, new[] { image[0], image[1], image[2] });
    }

    [Fact]
    public void MaterialChangerCyclesTheTableMaterials()
    {
        Launch launch = Started();
        Assert.Contains("material table_metal", launch.Do("tap material_button\nshow table"));
        Assert.Contains("material table_glass", launch.Do("tap material_button\nshow table"));
        Assert.Contains("material table_wood", launch.Do("tap material_button\nshow table"));
        Assert.Contains("material table_metal", launch.Do("tap material_button\nshow table"));
    }

    [Fact]
    public void WheelSpinsWithTheArrowKeysAndClampsTheMotionAmount()
    {
        Launch launch = Started();
        // Holding UpArrow with a count of 10 gives an x angular velocity of -5 and a motion amount
        // of 0.05. A DownArrow count of 100 then drives the motion amount to its clamp of -0.25
        // and the velocity to 45.
        string up = launch.Do("key UpArrow 10\nshow wheel");
        Assert.Contains("angularVelocity (-5.00, 0.00, 0.00)", up);
        Assert.Contains("_MotionAmount 0.05", up);
        Assert.Contains("_MotionAmount -0.25", launch.Do("key DownArrow 100\nshow wheel"));
        Assert.Contains("angularVelocity (45.00, 0.00, 0.00)", launch.Do("show wheel"));
    }

    [Fact]
    public void MaterialFactoryMakesOneMaterialPerShaderAndDisposesThem()
    {
        Launch launch = Started();
        // MaterialFactory is found by name in the game's assembly, which is reached through the
        // type of Host.Main, and is used as a dynamic object.
        Type type = ((object)launch.Host.Main).GetType().Assembly.GetType("UnityEngine.PostProcessing.MaterialFactory");
        dynamic factory = Activator.CreateInstance(type);
        dynamic bloom = factory.Get("Hidden/Post FX/Bloom");
        Assert.True((bool)bloom);
        Assert.Equal("PostFX - Bloom", (string)bloom.name);
        Assert.Same(bloom, factory.Get("Hidden/Post FX/Bloom"));
        Assert.Equal("PostFX - Standard", (string)factory.Get("Standard").name);
        // Shader.Find gives null for a shader the host never loaded, and the factory is then
        // required to throw ArgumentException.
        Assert.Throws<ArgumentException>(() => factory.Get("Hidden/Missing"));
        factory.Dispose();
        // After Dispose, the cached material reads as destroyed and a new Get builds a different
        // one, so Dispose must also empty the cache.
        Assert.False((bool)bloom);
        Assert.NotSame(bloom, factory.Get("Hidden/Post FX/Bloom"));
    }
}
