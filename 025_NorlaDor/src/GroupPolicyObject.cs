using System;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;

namespace NorlaDor
{
    /// <summary>
    /// ローカルのグループポリシーオブジェクト (Windows の COM オブジェクト GroupPolicyObject)
    /// </summary>
    public class GroupPolicyObject
    {
        /// <summary>
        /// Loads the registry part of the GPO so GetRegistryKey has keys to return.
        /// </summary>
        private const uint GPO_OPEN_LOAD_REGISTRY = 1;

        [ComImport, Guid("EA502722-A23D-11d1-A7D3-0000F87571E3")]
        private class GPClass
        {
        }

        /// <summary>
        /// Members must stay in the COM vtable order; reordering or removing any one makes calls
        /// land on the wrong method.
        /// </summary>
        [ComImport, Guid("EA502723-A23D-11d1-A7D3-0000F87571E3"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IGroupPolicyObject
        {
            uint New([MarshalAs(UnmanagedType.LPWStr)] string domainName, [MarshalAs(UnmanagedType.LPWStr)] string displayName, uint flags);
            uint OpenDSGPO([MarshalAs(UnmanagedType.LPWStr)] string path, uint flags);
            uint OpenLocalMachineGPO(uint flags);
            uint OpenRemoteMachineGPO([MarshalAs(UnmanagedType.LPWStr)] string computerName, uint flags);
            uint Save([MarshalAs(UnmanagedType.Bool)] bool machine, [MarshalAs(UnmanagedType.Bool)] bool add, [MarshalAs(UnmanagedType.LPStruct)] Guid extension, [MarshalAs(UnmanagedType.LPStruct)] Guid app);
            uint Delete();
            uint GetName([MarshalAs(UnmanagedType.LPWStr)] StringBuilder name, int maxLength);
            uint GetDisplayName([MarshalAs(UnmanagedType.LPWStr)] StringBuilder name, int maxLength);
            uint SetDisplayName([MarshalAs(UnmanagedType.LPWStr)] string name);
            uint GetPath([MarshalAs(UnmanagedType.LPWStr)] StringBuilder path, int maxPath);
            uint GetDSPath(uint section, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder path, int maxPath);
            uint GetFileSysPath(uint section, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder path, int maxPath);
            uint GetRegistryKey(uint section, out IntPtr key);
        }

        private readonly IGroupPolicyObject gpo;

        public GroupPolicyObject()
        {
            gpo = (IGroupPolicyObject)new GPClass();
            gpo.OpenLocalMachineGPO(GPO_OPEN_LOAD_REGISTRY);
        }

        /// <summary>
        /// 指定したセクションのレジストリのルートキー
        /// </summary>
        public RegistryKey GetRootRegistryKey(GroupPolicySection section)
        {
            IntPtr key;
            // The enum value is passed straight through, so GroupPolicySection values must be the
            // section numbers this method expects.
            var result = gpo.GetRegistryKey((uint)section, out key);
            if (result != 0)
            {
                // A nonzero HRESULT becomes a COMException carrying that code.
                throw new COMException("GetRegistryKey failed", (int)result);
            }
            // The handle is owned by the key: the caller must dispose the RegistryKey, which
            // closes it.
            return RegistryKey.FromHandle(new SafeRegistryHandle(key, true));
        }
    }
}
