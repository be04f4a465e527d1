using System;

using GiftBox.Common;
using GiftBox.Core.GeoIPDBData;
using System.Net.Http;

using System.Security.AccessControl;
using System.Security.Principal;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace GiftBox.Core {
    internal enum LocalPackageManagerState {
        InitStage, ReadyStage,
        BadQuantity, BadIniFile
    }


    /// <summary>
    /// These are bit flags for ActivateApplication and may be combined, for example NoErrorUI |
    /// NoSplashScreen = 0x6.
    /// </summary>
    public enum ActivateOptions {
        None = 0x00000000,  // No flags set
        DesignMode = 0x00000001,  // The application is being activated for design mode, and thus will not be able to
                                  // to create an immersive window. Windows should be created as standard windows
                                  // instead (bordered windows with title bars).
        NoErrorUI = 0x00000002,  // Do not show an error dialog if the app fails to activate.                                
        NoSplashScreen = 0x00000004,  // Do not show the splash screen when activating the app.
    }

    internal interface VersionContractImpl {
        Tuple<VersionContract.VersionContractResult, VersionContract.VersionContractInfo> GetVersionContractResult();

    }


    //===== 取得微軟消費者的API

    [ComImport, Guid("2e941141-7f97-4756-ba1d-9decde894a3d"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface IApplicationActivationManager {
        /// <summary>
        /// The returned IntPtr carries the HRESULT. processId is the id of the activated app's
        /// process.
        /// </summary>
        IntPtr ActivateApplication(
            [In] String appUserModelId,
            [In] String arguments,
            [In] ActivateOptions options,
            [Out] out UInt32 processId);

        IntPtr ActivateForFile(
            [In] String appUserModelId,
            [In] IntPtr /*IShellItemArray* */ itemArray,
            [In] String verb,
            [Out] out UInt32 processId);

        IntPtr ActivateForProtocol(
            [In] String appUserModelId,
            [In] IntPtr /* IShellItemArray* */ itemArray,
            [Out] out UInt32 processId);
    }

    /// <summary>
    /// The CLSID of the system ApplicationActivationManager. The extern members are bound through
    /// COM interop, so their order must match the interface.
    /// </summary>
    [ComImport, Guid("45BA127D-10A8-46EA-8AB7-56EA9078943C"/*CLSID_ApplicationActivationManager*/)]
    class ApplicationActivationManager : IApplicationActivationManager {
        [MethodImpl(MethodImplOptions.InternalCall)]
        public extern IntPtr ActivateApplication([In] String appUserModelId, [In] String arguments,
            [In] ActivateOptions options, [Out] out UInt32 processId);

        [MethodImpl(MethodImplOptions.InternalCall)]
        public extern IntPtr ActivateForFile([In] String appUserModelId,
            [In] IntPtr /*IShellItemArray* */ itemArray, [In] String verb, [Out] out UInt32 processId);

        [MethodImpl(MethodImplOptions.InternalCall)]
        public extern IntPtr ActivateForProtocol([In] String appUserModelId,
            [In] IntPtr /* IShellItemArray* */ itemArray, [Out] out UInt32 processId);
    }
}
