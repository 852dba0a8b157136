// Stands in for an Xbox 360 pad: an SDL2 virtual joystick in the game's own process, which
// MonoGame DesktopGL's GamePad reads like a real pad.

#region Using Statements

using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Microsoft.Xna.Framework.Input;

#endregion

namespace Stubs.Gamepad
{
    /// <summary>
    /// A scripted virtual Xbox 360 pad. It is attached through the same SDL2 library MonoGame
    /// loaded, after MonoGame initialized SDL; its state is taken up when the game thread pumps
    /// SDL events. Calls may come from any thread.
    /// </summary>
    public static unsafe class VirtualGamepad
    {
        #region Fields

        private const uint SdlInitJoystick = 0x200;
        private const uint SdlInitGameController = 0x2000;
        private const int SdlJoystickTypeGameController = 1;
        private const short AxisMin = short.MinValue;
        private const short AxisMax = short.MaxValue;

        /// <summary>
        /// SDL buttons 0 to 14 and axes 0 to 5, in SDL's own game controller order.
        /// </summary>
        private const string Mapping = ",Virtual Xbox 360 Pad,a:b0,b:b1,x:b2,y:b3,back:b4,guide:b5,start:b6," +
            "leftstick:b7,rightstick:b8,leftshoulder:b9,rightshoulder:b10,dpup:b11,dpdown:b12," +
            "dpleft:b13,dpright:b14,leftx:a0,lefty:a1,rightx:a2,righty:a3,lefttrigger:a4,righttrigger:a5,";

        /// <summary>
        /// The XNA buttons on SDL buttons 0 to 14; the guide button is XNA's BigButton.
        /// </summary>
        private static readonly Buttons[] sButtons = new Buttons[]
        {
            Buttons.A, Buttons.B, Buttons.X, Buttons.Y, Buttons.Back, Buttons.BigButton, Buttons.Start,
            Buttons.LeftStick, Buttons.RightStick, Buttons.LeftShoulder, Buttons.RightShoulder,
            Buttons.DPadUp, Buttons.DPadDown, Buttons.DPadLeft, Buttons.DPadRight
        };

        private static delegate* unmanaged<IntPtr, int, short, int> sSetAxis;
        private static delegate* unmanaged<IntPtr, int, byte, int> sSetButton;
        private static IntPtr sJoystick;

        #endregion

        #region Methods

        /// <summary>
        /// Waits until MonoGame has initialized SDL, then attaches the pad. MonoGame adds a pad
        /// when it handles the device-added event, so the pad is attached, given its mapping,
        /// detached and attached again: the second event finds the mapping in place. The pauses
        /// let a running game handle each event while it still holds; without them MonoGame may
        /// add the pad twice, as players One and Two.
        /// </summary>
        public static void Attach()
        {
            string path = Path.Combine(AppContext.BaseDirectory, "runtimes", "linux-x64", "native", "libSDL2-2.0.so.0");
            IntPtr sdl = NativeLibrary.Load(RuntimeInformation.ProcessArchitecture == Architecture.X64 && File.Exists(path) ? path : "libSDL2-2.0.so.0");

            // SDL_JoystickGUID is 16 bytes like System.Guid, so a Guid carries it by value.
            var wasInit = (delegate* unmanaged<uint, uint>)NativeLibrary.GetExport(sdl, "SDL_WasInit");
            var attachVirtual = (delegate* unmanaged<int, int, int, int, int>)NativeLibrary.GetExport(sdl, "SDL_JoystickAttachVirtual");
            var detachVirtual = (delegate* unmanaged<int, int>)NativeLibrary.GetExport(sdl, "SDL_JoystickDetachVirtual");
            var getDeviceGuid = (delegate* unmanaged<int, Guid>)NativeLibrary.GetExport(sdl, "SDL_JoystickGetDeviceGUID");
            var getGuidString = (delegate* unmanaged<Guid, byte*, int, void>)NativeLibrary.GetExport(sdl, "SDL_JoystickGetGUIDString");
            var addMapping = (delegate* unmanaged<byte*, int>)NativeLibrary.GetExport(sdl, "SDL_GameControllerAddMapping");
            var open = (delegate* unmanaged<int, IntPtr>)NativeLibrary.GetExport(sdl, "SDL_JoystickOpen");
            sSetAxis = (delegate* unmanaged<IntPtr, int, short, int>)NativeLibrary.GetExport(sdl, "SDL_JoystickSetVirtualAxis");
            sSetButton = (delegate* unmanaged<IntPtr, int, byte, int>)NativeLibrary.GetExport(sdl, "SDL_JoystickSetVirtualButton");

            while (wasInit(SdlInitJoystick | SdlInitGameController) != (SdlInitJoystick | SdlInitGameController))
                Thread.Sleep(50);

            int index = attachVirtual(SdlJoystickTypeGameController, 6, 15, 0);

            // The GUID string is 32 hex digits.
            byte* guid = stackalloc byte[33];
            getGuidString(getDeviceGuid(index), guid, 33);
            byte[] mapping = Encoding.ASCII.GetBytes(Marshal.PtrToStringAnsi((IntPtr)guid) + Mapping + "\0");
            fixed (byte* m = mapping)
                addMapping(m);

            Thread.Sleep(100);
            detachVirtual(index);
            Thread.Sleep(100);
            sJoystick = open(attachVirtual(SdlJoystickTypeGameController, 6, 15, 0));
            Release();
        }

        /// <summary>
        /// Puts a button down; the triggers are pulled all the way.
        /// </summary>
        public static void Down(Buttons button)
        {
            Set(button, true);
        }

        /// <summary>
        /// Lets a button up.
        /// </summary>
        public static void Up(Buttons button)
        {
            Set(button, false);
        }

        /// <summary>
        /// Puts a button down, holds it for the given seconds and lets it up. Blocks meanwhile, so
        /// call it from a thread other than the game's.
        /// </summary>
        public static void Press(Buttons button, float seconds = 0.15f)
        {
            Down(button);
            Thread.Sleep(TimeSpan.FromSeconds(seconds));
            Up(button);
        }

        /// <summary>
        /// Sets the left stick, -1 to 1 on each axis, Y up as in XNA. It stays until set again.
        /// </summary>
        public static void Stick(float x, float y)
        {
            sSetAxis(sJoystick, 0, (short)(Math.Clamp(x, -1f, 1f) * AxisMax));
            sSetAxis(sJoystick, 1, (short)(Math.Clamp(-y, -1f, 1f) * AxisMax));
        }

        /// <summary>
        /// Lets every button and trigger up and centres the sticks.
        /// </summary>
        public static void Release()
        {
            for (int i = 0; i < 15; i++)
                sSetButton(sJoystick, i, 0);
            for (int i = 0; i < 4; i++)
                sSetAxis(sJoystick, i, 0);
            sSetAxis(sJoystick, 4, AxisMin);
            sSetAxis(sJoystick, 5, AxisMin);
        }

        /// <summary>
        /// A button's SDL button, or for the triggers its axis, which a full-range trigger mapping
        /// reads as at rest at the axis minimum.
        /// </summary>
        private static void Set(Buttons button, bool down)
        {
            switch (button)
            {
                case Buttons.LeftTrigger:
                    sSetAxis(sJoystick, 4, down ? AxisMax : AxisMin);
                    return;
                case Buttons.RightTrigger:
                    sSetAxis(sJoystick, 5, down ? AxisMax : AxisMin);
                    return;
            }
            sSetButton(sJoystick, Array.IndexOf(sButtons, button), (byte)(down ? 1 : 0));
        }

        #endregion
    }
}
