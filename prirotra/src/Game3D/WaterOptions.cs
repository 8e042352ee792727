/*
 * Groups the tunable settings for a water surface into one mutable object: grid segment counts and
 * size, render target resolution, offsets, velocities and scales for three wave maps and two
 * screen wave maps, their texture asset paths, and sun, fog and colour values.
 */
using Microsoft.Xna.Framework;
using prirotra.Tools;

namespace prirotra.Game3D
{
    public class WaterOptions
    {

        
        public Point2 Segments = new Point2(25, 25);
        public Point2 Size = new Point2(2000, 2000);

        // target size, try to make this a power of 2 (256, 512, 1024, 2048)
        public int RenderTargetSize = 1024;

        /// <summary>
        /// These offsets have no initializer, so they start at (0,0).
        /// </summary>
        public Vector2 WaveMapOffset0;
        public Vector2 WaveMapOffset1;
        public Vector2 WaveMapOffset2;
        public Vector2 ScreenWaveMapOffset0;
        public Vector2 ScreenWaveMapOffset1;


        /// <summary>
        /// The multipliers are applied at construction, so the first two velocities are (0.015,
        /// 0.045) and (-0.015, 0.045) and the screen ones (0.0002, 0.0006) and (-0.0002, 0.0006).
        /// </summary>
        public Vector2 WaveMapVelocity0 = new Vector2(0.01f, 0.03f) * 1.5f;
        public Vector2 WaveMapVelocity1 = new Vector2(-0.01f, 0.03f) * 1.5f;
        public Vector2 WaveMapVelocity2 = new Vector2(0.002f, 0.003f);
        public Vector2 ScreenWaveMapVelocity0 = new Vector2(0.01f, 0.03f) * 0.02f;
        public Vector2 ScreenWaveMapVelocity1 = new Vector2(-0.01f, 0.03f) * 0.02f;

        public float WaveScale = 1.0f;
        public float WaveScaleLarge = 1.0f;
        public float ScreenWaveScale = 400.0f;
        public float HeightOffset = 0.1f;

        public string WaveMapAsset0 = "Textures/wave0";
        public string WaveMapAsset1 = "Textures/wave1";
        public string WaveMapAsset2 = "Textures/wave1";


        /// <summary>
        /// Its length is about 0.995, close to but not exactly unit length.
        /// </summary>
        public Vector3 SunDirection { get; set; } = new Vector3(0.82f, -0.31f, -0.47f);
        public float SunFactor { get; set; } = 1.5f;
        public float SunPower { get; set; } = 250.0f;
        public Vector4 SunColor { get; set; } = new Vector4(1f, 0.8f, 0.4f, 1f);

        public Vector3 FogColor { get; set; } = new Vector3(1f, 0.8f, 0.4f);
        public float FogDensity { get; set; } = 0.1f;
        public float FogDistance { get; set; } = 10f;

        public Vector4 WaterColor { get; set; } = new Vector4(0.5f, 0.79f, 0.75f, 1f);
        public float WaterDefinition { get; set; } = 1f;
        public float WaterSpeed { get; set; } = 1f;


    }
}
