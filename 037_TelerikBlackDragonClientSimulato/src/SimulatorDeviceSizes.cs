/*
 * Gives the pixel dimensions of a simulated device and defines a fixed set of them. The Frame
 * values size the device frame, and the Screen values size the area drawn inside it. The Real
 * values are twice the screen on the iPhone models, 1.5 times it on Android phone, and equal to it
 * on iPad and Android tablet.
 */
namespace Telerik.BlackDragon.Client.Simulator
{
    public class SimulatorDeviceSize
    {
        public int FrameWidth { get; set; }

        public int FrameHeight { get; set; }

        public int ScreenWidth { get; set; }

        public int ScreenHeight { get; set; }

        public int ScreenRealWidth { get; set; }

        public int ScreenRealHeight { get; set; }
    }

    public static class SimulatorDeviceSizes
    {
        /// <summary>
        /// The fields are readonly, but SimulatorDeviceSize has setters, so changing a property of
        /// a shared instance affects every user of it.
        /// </summary>
        public static readonly SimulatorDeviceSize IPhone = new SimulatorDeviceSize() { FrameWidth = 380, FrameHeight = 726, ScreenWidth = 320, ScreenHeight = 480, ScreenRealWidth = 640, ScreenRealHeight = 960 };
        public static readonly SimulatorDeviceSize IPhone5 = new SimulatorDeviceSize() { FrameWidth = 400, FrameHeight = 820, ScreenWidth = 320, ScreenHeight = 568, ScreenRealWidth = 640, ScreenRealHeight = 1136 };

        /// <summary>
        /// IPhone5Scaled keeps the iPhone 5 frame and real height 1136 but limits the screen to 320
        /// by 480, the same as IPhone. The iPhone 5 definition uses it below framework 2.2.0.
        /// </summary>
        public static readonly SimulatorDeviceSize IPhone5Scaled = new SimulatorDeviceSize() { FrameWidth = 400, FrameHeight = 820, ScreenWidth = 320, ScreenHeight = 480, ScreenRealWidth = 640, ScreenRealHeight = 1136 };
        public static readonly SimulatorDeviceSize IPad = new SimulatorDeviceSize() { FrameWidth = 1000, FrameHeight = 1278, ScreenWidth = 768, ScreenHeight = 1024, ScreenRealWidth = 768, ScreenRealHeight = 1024 };

        /// <summary>
        /// Here 320 × 1.5 = 480 and 533 × 1.5 ≈ 800.
        /// </summary>
        public static readonly SimulatorDeviceSize AndroidPhone = new SimulatorDeviceSize() { FrameWidth = 374, FrameHeight = 691, ScreenWidth = 320, ScreenHeight = 533, ScreenRealWidth = 480, ScreenRealHeight = 800 };
        public static readonly SimulatorDeviceSize AndroidTablet = new SimulatorDeviceSize() { FrameWidth = 793, FrameHeight = 1241, ScreenWidth = 600, ScreenHeight = 1024, ScreenRealWidth = 600, ScreenRealHeight = 1024 };

        public static readonly SimulatorDeviceSize WindowsPhone = new SimulatorDeviceSize() { FrameWidth = 500, FrameHeight = 880, ScreenWidth = 384, ScreenHeight = 640, ScreenRealWidth = 768, ScreenRealHeight = 1280 };
    }
}
