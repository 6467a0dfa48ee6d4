/*
 * Exposes the native vein and fingerprint library through one class: private extern imports mirror
 * each native export, and public static wrappers screen handles and buffer arguments before
 * forwarding to them. A caller gets a device handle from OpenDevice and uses it for the parameter,
 * capture, verify and merge calls. That handle also goes to DBInit, which returns a separate store
 * handle taken by the add, delete, clear, count, identify and threshold wrappers. The wrappers
 * keep no state, so every handle and buffer belongs to the caller, and releasing them through
 * DBFree and CloseDevice is also left to the caller. Arguments a wrapper rejects come back as
 * zkfverrdef error codes without reaching the library, while accepted calls return the library's
 * own result unchanged.
 */
using System;
using System.Runtime.InteropServices;

namespace caldevo
{
    /// <summary>
    /// Has no fields and no constructor logic. Every library call is static and needs no instance,
    /// but ByteArray2Int and Int2ByteArray are instance methods, so using them requires an object
    /// of this class.
    /// </summary>
    public class zkfingervein
    {
        /// <summary>
        /// Every import below names this file, and it has to be a const because DllImport arguments
        /// must be compile-time constants. Windows resolves the file through its DLL search order
        /// on the first native call, so a missing DLL shows up then as a DllNotFoundException
        /// rather than when the class loads. Each import uses the default calling convention and
        /// character set, so the native exports have to match them.
        /// </summary>
        private const string __strDllDir__ = "zkfvapi.dll";

        #region SDK Dll

        /// <summary>
        /// 得到SDK版本号
        /// </summary>
        /// <param name="version">指纹SDK版本号; Get the version number of the fingerprint SDK</param>
        /// <param name="length">最大可以得到的长度; Maximum available length</param>
        /// <returns>若大于0表示成功，否则为错误码; If the value is greater than 0, indicates success, otherwise the error code</returns>
        [DllImport(__strDllDir__, EntryPoint = "ZKFingerVein_GetSDKVersion")]
        private static extern int ZKFingerVein_GetSDKVersion(Byte[] version, ref int length);

        /// <summary>
        /// 初始化指纹算法库 ;Initialize fingerprint Algorithm Library
        /// </summary>
        /// <returns>若大于0表示成功，否则为错误码; If the value is greater than 0, indicates success, otherwise the error code</returns>
        [DllImport(__strDllDir__, EntryPoint = "ZKFingerVein_Init")]
        private static extern int ZKFingerVein_Init();

        /// <summary>
        /// 反初始化指纹算法库 ;Uninitialize fingerprint Algorithm Library
        /// </summary>
        /// <returns>若大于0表示成功，否则为错误码; If the value is greater than 0, indicates success, otherwise the error code</returns>
        [DllImport(__strDllDir__, EntryPoint = "ZKFingerVein_Terminate")]
        private static extern int ZKFingerVein_Terminate();

        /// <summary>
        /// 获取已经连接指垭采集设备数量;Getting the Number of  Device 
        /// </summary>
        /// <returns>若大于0表示成功，否则为错误码; If the value is greater than 0, indicates success, otherwise the error code</returns>
        [DllImport(__strDllDir__, EntryPoint = "ZKFingerVein_GetDeviceCount")]
        private static extern int ZKFingerVein_GetDeviceCount();

        /// <summary>
        /// 打开设备;Open The Device According To Index
        /// </summary>
        /// <param name="index">序列号 <0都属于错误 Number</param>
        /// <returns>非0表示成功,否则为错误码; If the value is greater than 0, indicates success, otherwise the error code</returns>
        [DllImport(__strDllDir__, EntryPoint = "ZKFingerVein_OpenDevice")]
        private static extern System.IntPtr ZKFingerVein_OpenDevice(int index);

        /// <summary>
        /// 关闭设备 CloseDevice
        /// </summary>
        /// <param name="devHandle">设备句柄  <=0都属于错误 Device Handle</param>
        /// <returns>若大于0表示成功，否则为错误码; If the value is greater than 0, indicates success, otherwise the error code</returns>
        [DllImport(__strDllDir__, EntryPoint = "ZKFingerVein_CloseDevice")]
        private static extern int ZKFingerVein_CloseDevice(System.IntPtr devHandle);

        /// <summary>
        /// 设置设备的参数 SetParameter
        /// </summary>
        /// <param name="devHandle">设备句<=0 都属于错误 Device Handle</param>
        /// <param name="nParamCode">参数代码; The code of the parameter</param>
        /// <param name="paramValue">参数值 ; the value of parameter</param>
        /// <param name="cbParamValue">[in]参数值的大小,以字节为单位 The size of the parameter</param>
        /// <returns>若大于0表示成功，否则为错误码 If the value is greater than 0, the setting is successful, otherwise the error code is returned</returns>  
        [DllImport(__strDllDir__, EntryPoint = "ZKFingerVein_SetParameter")]
        private static extern int ZKFingerVein_SetParameter(System.IntPtr devHandle, int nParamCode, Byte[] paramValue, int cbParamValue);

        /// <summary>
        /// 得到设备的参数 GetParameter
        /// </summary>
        /// <param name="devHandle">设备句<=0 都属于错误 Device Handle</param>
        /// <param name="nParamCode">参数代码 The code of the parameter </param>
        /// <param name="paramValue">[out]参数值; Gets the value of the parameter </param>
        /// <param name="cbParamValue">[in/out] cbParamValue [in]给出paramValue的最大长度; [out]返回paramValue获取实际长度 Gives the maximum length of paramValue</param>
        /// <returns>若大于0表示设置成功，否则为错误码; For debugging purposes, see zkfvapi.log. Greater than 0 indicates correct result. For wrong error codes, please see the error code description</returns>
        [DllImport(__strDllDir__, EntryPoint = "ZKFingerVein_GetParameter")]
        private static extern int ZKFingerVein_GetParameter(System.IntPtr devHandle, int nParamCode, Byte[] paramValue, ref int cbParamValue);

        /// <summary>
        /// 采集掌垭的图像; Capture the fingerVein image of the device
        /// </summary>
        /// <param name="devHandle">设备句柄; Device Handle</param>
        /// <param name="fpImage">[out] 保存采集到的指纹图像数据; Buffer for fpImage</param>
        /// <param name="cbFPImage">[in/out]  [in]给出fpImage的最大长度 ; [out]返回fpImage的实际大小 The maximum length of fpImage</param> 
        /// <param name="fvImage"> [out] 保存采集到的掌垭图像数据 ; The memory area of the vein image taken</param>
        /// <param name="cbFVImage"> [in/out]  [in]给出fvImage的最大长度; [out]返回fvImage的实际大小 When [in], the actual memory size of the fvTemplate pointed to by fvTemplate; When [out], the length of the captured image is returned</param>
        /// <returns>若大于0表示成功，否则为错误码; For debugging purposes, see zkfvapi.log. Greater than 0 indicates correct result. For wrong error codes, please see the error code description</returns>
        [DllImport(__strDllDir__, EntryPoint = "ZKFingerVein_CaptureFingerVeinImage")]
        private static extern int ZKFingerVein_CaptureFingerVeinImage(System.IntPtr devHandle, Byte[] fpImage, ref int cbFPImage, Byte[] fvImage, ref int cbFVImage); 

        /// <summary>
        /// 采集掌垭的图像和模板; Capture images and templates from the device
        /// </summary>
        /// <param name="devHandle">设备句柄; Device Handle</param>
        /// <param name="fpImage">[out] 保存采集到的指纹图像数据; Buffer for fpImage</param>
        /// <param name="cbFPImage">[in/out]  [in]给出fpImage的最大长度 ; [out]返回fpImage的实际大小 The maximum length of fpImage</param> 
        /// <param name="fvImage"> [out] 保存采集到的掌垭图像数据 ; The memory area of the vein image taken</param>
        /// <param name="cbFVImage"> [in/out]  [in]给出fvImage的最大长度; [out]返回fvImage的实际大小 When [in], the actual memory size of the fvTemplate pointed to by fvTemplate; When [out], the length of the captured image is returned</param>
        /// <param name="fpTemplate"> [out] 保存从指纹图像数据提取的指纹特征模板 ; Buffer for fpTemplate</param>
        /// <param name="cbFPTemplate">  [in/out]  [in]给出fpTemplate的最大长度 ; [out]返回fpTemplate的长度 ; The maximum Length of fp template</param>
        /// <param name="fvTemplate">[out] 保存从掌垭模板图像数据提取到的掌垭特征模板 ;  Buffer for fvTemplate</param>
        /// <param name="cbFVTemplate"> [in/out]  [in]给出vetemplate 的最大长度 ; [out]返回fvTemplate的长度; The maximum Length of fv template</param>
        /// <returns>若大于0表示成功，否则为错误码; For debugging purposes, see zkfvapi.log. Greater than 0 indicates correct result. For wrong error codes, please see the error code description</returns>
        [DllImport(__strDllDir__, EntryPoint = "ZKFingerVein_CaptureFingerVeinImageAndTemplate")]
        private static extern int ZKFingerVein_CaptureFingerVeinImageAndTemplate(System.IntPtr devHandle, Byte[] fpImage, ref int cbFPImage, Byte[] fvImage, ref int cbFVImage, Byte[] fpTemplate, ref int cbFPTemplate, Byte[] fvTemplate, ref int cbFVTemplate);

        /// <summary>
        /// 掌垭的1:1验证; Compare the two templates and if it is the same, it returns ZKFV_RET_MATCH, otherwise, the two templates are not matched
        /// </summary>
        /// <param name="devHandle">设备句柄; Device Handle</param>
        /// <param name="type">验证类型 Verification Types 0 1</param>
        /// <param name="regTemplate">注册模板 The memory area of the enrolled template</param>
        /// <param name="cbRegTemplate">注册模板长度 The size of the registration template</param>
        /// <param name="verTemplate"> 待验证的模板; The memory area of the template to be verified</param>
        /// <param name="cbVerTemplate"> 验证模板长度; The size of the verification template</param>
        /// <returns>若大于0表示成功，否则为错误码; greater than 0 the verification success, otherwise the error code is returned, including the validation fail</returns>
        [DllImport(__strDllDir__, EntryPoint = "ZKFingerVein_Verify")]
        private static extern int ZKFingerVein_Verify(System.IntPtr devHandle, int type, Byte[] regTemplate, int cbRegTemplate, Byte[] verTemplate, int cbVerTemplate);
        
        /// <summary>
        /// 免压手指合并模板 (EX接口可支持指垭合并)  The templates are combined to generate a new tem latefrom the first template that was input
        /// </summary>
        /// <param name="devHandle">设备句柄; Device Handle</param>
        /// <param name="tmp1">提取的第1份模板; The first template to be merged</param>
        /// <param name="tmp2">提取的第2份模板(可为NULL); The second template to be merged</param>
        /// <param name="tmp3">提取的第3份模板(可为NULL); The third template to be merged</param>
        /// <param name="count">tmp1,tmp2,tmp3的个数; The number of tmp1, tmp2, tmp3</param>
        /// <param name="regTmp">[out]合并后的注册模板; Registration template after merging</param>
        /// <param name="cbRegTmp">[in/out] [in]注册模板分配的空间大小  [out]返回合并后的注册模板; [in] The space allocated for the registration template [out] to return the merged registration template</param>
        /// <returns>若大于0表示成功，否则为错误码; For debugging purposes, see zkfvapi.log. Greater than 0 indicates correct result. For wrong error codes, please see the error code description</returns>
        [DllImport(__strDllDir__, EntryPoint = "ZKFingerVein_MergeFPEx")]
        private static extern int ZKFingerVein_MergeFPEx(System.IntPtr devHandle, Byte[] tmp1, Byte[] tmp2, Byte[] tmp3, int count, Byte[] regTmp, ref int cbRegTmp); 

        /// <summary>
        ///  初始化DB数据库; Initialize the data cache
        /// </summary>
        /// <param name="devHandle">设备句柄;Device Handle</param> 
        /// <returns>失败返回0 否则成功; Returns 0 if failed otherwise success</returns>
        [DllImport(__strDllDir__, EntryPoint = "ZKFingerVein_DBInit")]
        private static extern System.IntPtr ZKFingerVein_DBInit(IntPtr devHandle);

        /// <summary>
        /// 释放DB数据库; Uninitialize the data cache
        /// </summary>       
        ///<param name="dbHandle">数据库缓存句柄; DB Handle</param>
        /// <returns>若大于0表示成功，否则为错误码; If the value is greater than 0, indicates success, otherwise the error code</returns>
        [DllImport(__strDllDir__, EntryPoint = "ZKFingerVein_DBFree")]
        private static extern int ZKFingerVein_DBFree(IntPtr dbHandle);

        ///  <summary>
        ///  添加掌垭到DB数据库,returns the sequence number
        ///  </summary>
        ///  <param name="fid">[out] 注册模板返回的编号; Number of registered template return</param>
        /// <param name="type">模板类型 0   1 掌垭    Template type0:fp 1:fv 2:hybrid </param>
        /// <param name="dbHandle">数据库缓存句柄; DB Handle</param>
        /// <param name="tmp1">提取的第1份模板; The first template to add</param>
        /// <param name="tmp2">提取的第2份模板(可为NULL); The second template to add</param>
        /// <param name="tmp3">提取的第3份模板(可为NULL); The The third  template to add</param>
        /// <param name="count">提取模板的数量; The number of templates</param>
        /// <returns>若大于0表示成功，否则为错误码; If the value is greater than 0, indicates success, otherwise the error code</returns>
        [DllImport(__strDllDir__, EntryPoint = "ZKFingerVein_DBAddEx")]
        private static extern int ZKFingerVein_DBAddEx(IntPtr dbHandle, int type, Byte[] fvid, Byte[] tmp1, Byte[] tmp2, Byte[] tmp3, int count); 

        /// <summary>
        /// 从DB中删除指定模板; Number provide the sequence and delete the register template  
        /// </summary>
        ///<param name="fid">[in] 待删除的注册模板的编号; The serial number of the registration template to be deleted</param>
        /// <param name="type">模板类型 0   1 掌垭    Template type0:fp 1:fv 2:hybrid </param>
        /// <param name="dbHandle">数据库缓存句柄; DB Handle</param>
        /// <returns>若大于0表示成功，否则为错误码; If the value is greater than 0, indicates success, otherwise the error code</returns>
        [DllImport(__strDllDir__, EntryPoint = "ZKFingerVein_DBDel")]
        private static extern int ZKFingerVein_DBDel(IntPtr dbHandle, int type, Byte[] fid); 

        /// <summary>
        /// 从DB中清除已注册的手指 ; Delete_all   Delete the registered templates
        /// </summary>
        /// <param name="type">模板类型 0   1 掌垭    Template type0:fp 1:fv 2:hybrid </param>
        ///<param name="dbHandle">数据库缓存句柄; DB Handle</param>
        /// <returns>若大于0表示成功，否则为错误码;  If the value is greater than 0, indicates success, otherwise the error code</returns>
        [DllImport(__strDllDir__, EntryPoint = "ZKFingerVein_DBClear")]
        private static extern int ZKFingerVein_DBClear(IntPtr dbHandle, int type);

        /// <summary>
        /// 得到指定类型的模板数目; Get the number of the register   
        /// </summary>
        /// <param name="type">模板类型 0   1 掌垭   Template type0:fp 1:fv 2:hybrid</param>
        /// <param name="dbHandle">数据库缓存句柄; DB Handle</param>
        /// <returns>失败:如果type的类型错误则返回-1; 可以正常访问DB 但返回log数据库里指定类型的注册模板</returns>
        [DllImport(__strDllDir__, EntryPoint = "ZKFingerVein_DBCount")]
        private static extern int ZKFingerVein_DBCount(IntPtr dbHandle, int type);

        /// <summary>
        /// 从DB中1：N识别掌垭模板，返回序号; Identifies the vein template and returns the sequence  number
        /// </summary>
        /// <param name="dbHandle">数据库缓存句柄; DB Handle</param>
        /// <param name="type">模板类型 0   1 掌垭   Template type0:fp 1:fv 2:hybrid;检索哪个库的模板 0表示掌垭  1 表示指垭    2 hybrid</param>
        /// <param name="verTemplate">验证的掌垭模板; Vein template for verification</param>
        /// <param name="cbRegTemplate">验证的掌垭模板长度; Length of vein template for verification</param>
        /// <param name="id">[out]识别成功后返回的注册模板序列号
        ///    提供id以及score（identify）; The sequence number of the registration template returned after a successful identification</param>
        /// <param name="score">[out] 识别成功后返回的分数 (返回的socre可以不给出） The score returned after the recognition was successful (return to socre not given)</param>
        /// <returns>若大于0表示成功，否则为错误码; greater than 0 the verification success, otherwise the error code is returned, including the identification fail</returns>
        [DllImport(__strDllDir__, EntryPoint = "ZKFingerVein_DBIdentify")]
        private static extern int ZKFingerVein_DBIdentify(IntPtr dbHandle, int type, Byte[] verTemplate, int cbVerTemplate, Byte[] id, ref int score);

        /// <summary>
        /// 从DB中混合识别对应的掌垭模板，返回序号
        /// </summary>
        /// <param name="dbHandle">数据库缓存句柄; DB Handle</param>
        /// <param name="mode">0指垭  1掌垭  2 混合; 0 fingervein  1 viervein  2 fuse</param>
        /// <param name="verFPTemplate">验证的指纹模板; Vein template for verification</param>
        /// <param name="cbVerFPTemplate">验证的指纹模板长度; Length of vein template for verification</param>
        /// <param name="verFVTemplate">验证的掌垭模板; Vein template for verification</param>
        /// <param name="cbVerFVTemplate">验证的掌垭模板长度; Length of vein template for verification</param>
        /// <param name="id">识别成功后返回的注册模板序列号
        ///    提供id以及score（identify）; The sequence number of the registration template returned after a successful identification</param>
        /// <param name="score">[out] 识别成功后返回的分数 (返回的socre可以不给出） The score returned after the recognition was successful (return to socre not given)</param>
        /// <returns>若大于0表示成功，否则为错误码; greater than 0 the verification success, otherwise the error code is returned, including the identification fail</returns>
       [DllImport(__strDllDir__, EntryPoint = "ZKFingerVein_DBHybridIdentify")]
        private static extern int ZKFingerVein_DBHybridIdentify(IntPtr dbHandle, int mode, Byte[] verFPTemplate, int cbVerFPTemplate, Byte[] verFVTemplate, int cbVerFVTemplate, Byte[] id, ref int score);

       /// <summary>
       /// 设置存储相关的阈值，取值请参考【自定义常量】中的阈值一栏。SetThreshold
       /// </summary>
       /// <param name="hDBCache">数据缓存; data cache</param>
       /// <param name="code">参考【自定义常量】中的阈值一栏 Threshold parameters</param>
       /// <param name="value">当前参数值; value</param>
       /// <returns>成功则返回 0 failed otherwise success</returns>
       [DllImport(__strDllDir__, EntryPoint = "ZKFingerVein_SetThreshold")]
       private static extern int ZKFingerVein_SetThreshold(System.IntPtr hDBCache, int code, int value);

       /// <summary>
       /// 获取存储相关的阈值，取值请参考【自定义常量】中的阈值一栏。GetThreshold
       /// </summary>
       /// <param name="hDBCache">数据缓存; data cache</param>
       /// <param name="code">参考【自定义常量】中的阈值一栏 Threshold parameters</param>
       /// <param name="value">获取当前参数值; value</param>
       /// <returns>成功则返回 0 failed otherwise success</returns>
       [DllImport(__strDllDir__, EntryPoint = "ZKFingerVein_GetThreshold")]
       private static extern int ZKFingerVein_GetThreshold(System.IntPtr hDBCache, int code,ref int value); 

        #endregion


        #region Method of SDK
         /// <summary>
        /// 得到SDK版本号
        /// </summary>
        /// <param name="version">指纹SDK版本号; Get the version number of the fingerprint SDK</param>
        /// <param name="length">最大可以得到的长度; Maximum available length</param>
        /// <returns>若大于0表示成功，否则为错误码; If the value is greater than 0, indicates success, otherwise the error code</returns>
        public static int GetSDKVersion(Byte[] version, ref int length)
        {
            // Nothing is validated here: the caller's array and length go straight to the library.
            // Because length is ref, it goes in as the buffer capacity and carries back whatever
            // the library writes into it.
            return ZKFingerVein_GetSDKVersion(version,ref length);
        }
        /// <summary>
        /// 初始化指纹算法库;Initialize fingerprint Algorithm Library
        /// </summary>
        /// <returns>若大于0表示成功，否则为错误码; If the value is greater than 0, indicates success, otherwise the error code</returns>
        public static int Init()
        {
            // Forwarded with no checks. No wrapper in this class calls Init for the caller, so
            // deciding when the library starts is left to the caller, and the result code comes
            // back unchanged.
            return ZKFingerVein_Init();
        }

        /// <summary>
        /// 反初始化指纹算法库;Uninitialize fingerprint Algorithm Library
        /// </summary>
        /// <returns>若大于0表示成功，否则为错误码; If the value is greater than 0, indicates success, otherwise the error code</returns>
        public static int Terminate()
        {
            // Only forwards the call. It does not call DBFree or CloseDevice on any handle, so
            // those handles are released through their own wrappers.
            return ZKFingerVein_Terminate();
        }

        /// <summary>
        /// 获取已经连接指垭采集设备数量;Getting the Number of  Device 
        /// </summary>
        /// <returns>若大于0表示成功，否则为错误码; If the value is greater than 0, indicates success, otherwise the error code</returns>
        public static int GetDeviceCount()
        {
            // Forwarded unchanged. The caller uses this result to choose the index handed to
            // OpenDevice.
            return ZKFingerVein_GetDeviceCount();
        }

        /// <summary>
        ///  打开设备;Open The Device According To Index
        /// </summary>
        /// <param name="index">序列号 < 0都属于错误 Number</param>
        /// <returns>非0表示成功,否则为错误码; If the value is greater than 0, indicates success, otherwise the error code</returns>
         public static System.IntPtr OpenDevice(int index)
        {
            // The index is not range-checked here. Under the import's non-zero-means-success
            // contract, IntPtr.Zero is the failure value, which is why the device wrappers below
            // compare their handle with IntPtr.Zero before calling into the library.
            return ZKFingerVein_OpenDevice(index);
        }

        /// <summary>
        /// 关闭设备 CloseDevice
        /// </summary>
        /// <param name="devHandle">设备句柄  < = 0都属于错误 Device Handle</param>
        /// <returns>若大于0表示成功，否则为错误码; If the value is greater than 0, indicates success, otherwise the error code</returns>
        public static int CloseDevice(System.IntPtr devHandle)
        {
            // Unlike most device wrappers, this one has no zero-handle check, so IntPtr.Zero
            // reaches the library and the library's own return code reports the outcome.
            return ZKFingerVein_CloseDevice(devHandle);
        }

        /// <summary>
        /// 设置设备的参数 SetParameter
        /// </summary>
        /// <param name="devHandle">设备句< = 0 都属于错误 Device Handle</param>
        /// <param name="nParamCode">参数代码; The code of the parameter</param>
        /// <param name="paramValue">参数值 ; the value of parameter</param>
        /// <param name="cbParamValue">[in]参数值的大小,以字节为单位 The size of the parameter</param>
        /// <returns>若大于0表示成功，否则为错误码 If the value is greater than 0, the setting is successful, otherwise the error code is returned</returns>  
        public static int SetParameters(System.IntPtr devHandle, int nParamCode, Byte[] paramValue, int cbParamValue)
        {
            // The handle is checked first, so a zero handle yields the invalid-handle code even
            // when the buffer arguments are also bad.
            if (IntPtr.Zero == devHandle) { return zkfverrdef.MIMERA_ERR_INVALID_HANDLE; }
            // cbParamValue must be positive and no larger than the array, because the library
            // reads that many bytes from the array's memory. For example, a 4-byte array with
            // cbParamValue 8 returns invalid-param without any native call. nParamCode is not
            // checked.
            if (null == paramValue || paramValue.Length < cbParamValue || 0 >= cbParamValue) { return zkfverrdef.MIMERA_ERR_INVALID_PARAM; }
            // A byte array is marshalled as a pointer to its first element, so the library reads
            // the caller's bytes in place. A null array would reach it as a null pointer, but that
            // case has already been rejected above.
            return ZKFingerVein_SetParameter(devHandle, nParamCode, paramValue, cbParamValue);
        }

        /// <summary>
        /// 得到设备的参数 GetParameter
        /// </summary>
        /// <param name="devHandle">设备句< = 0 都属于错误 Device Handle</param>
        /// <param name="nParamCode">参数代码 The code of the parameter </param>
        /// <param name="paramValue">[out]参数值; Gets the value of the parameter </param>
        /// <param name="cbParamValue">[in/out] cbParamValue [in]给出paramValue的最大长度; [out]返回paramValue获取实际长度 Gives the maximum length of paramValue</param>
        /// <returns>若大于0表示设置成功，否则为错误码; For debugging purposes, see zkfvapi.log. Greater than 0 indicates correct result. For wrong error codes, please see the error code description</returns>
        public static int GetParameters(System.IntPtr devHandle, int nParamCode, Byte[] paramValue, ref int cbParamValue)
        {
            // Same handle check as SetParameters, done before the buffer check, so a bad handle is
            // reported ahead of a bad buffer.
            if (IntPtr.Zero == devHandle) { return zkfverrdef.MIMERA_ERR_INVALID_HANDLE; }
            // On input cbParamValue is the capacity, so it must be between 1 and
            // paramValue.Length. The array cannot be null because the library writes the value
            // into it.
            if (null == paramValue || paramValue.Length < cbParamValue || 0 >= cbParamValue) { return zkfverrdef.MIMERA_ERR_INVALID_PARAM; }
            // cbParamValue is ref, so after the call it holds the size the library reports for the
            // value rather than the capacity passed in. For example, a capacity of 16 can come
            // back smaller, and only that many leading bytes of paramValue hold the value.
            return ZKFingerVein_GetParameter(devHandle, nParamCode, paramValue, ref cbParamValue);
        }

        /// <summary>
        /// 采集掌垭的图像 CaptureFingerVeinImage
        /// </summary>
        /// <param name="devHandle">设备句柄;Device Handle</param>
        /// <param name="fpImage">[out] 保存采集到的指纹图像数据(不可为空); Buffer for fpImage(Cannot be empty)</param> 
        /// <param name="cbFPImage"> [in/out] [in] 图像的最大 长度;  [out]返回获取时候的实际长度;The maximum length of the finger print image;And The length of the actual will return when the callback </param>
        /// <param name="fvImage"> [out] 保存采集到的掌垭图像数据 ; 不需要可以为空(Cannot be null); The memory area of the vein image taken（Optional, but cannot is null）</param>
        /// <param name="cbFVImage"> [in/out]  [in]给出fvImage的最大长度; [out]返回fvImage的实际大小 When [in], the actual memory size of the fvTemplate pointed to by fvTemplate; When [out], the length of the captured image is returned</param>
        /// <returns>若大于0表示成功，否则为错误码; For debugging purposes, see zkfvapi.log. Greater than 0 indicates correct result. For wrong error codes, please see the error code description</returns>
        public static int CaptureFingerVeinImage(System.IntPtr devHandle, Byte[] fpImage, ref int cbFPImage, Byte[] fvImage, ref int cbFVImage)
        {
            // A zero device handle is rejected before any buffer is examined.
            if (IntPtr.Zero == devHandle) { return zkfverrdef.MIMERA_ERR_INVALID_HANDLE; }
            // Both image buffers must exist even when only one image is wanted, and each size must
            // lie between 1 and its array's length. For example, a 100-byte fvImage with cbFVImage
            // 0 is rejected, and so is a 100-byte fpImage with cbFPImage 101.
            if (null == fpImage || null == fvImage || fpImage.Length < cbFPImage || 0 >= cbFPImage || fvImage.Length < cbFVImage || 0 >= cbFVImage) { return zkfverrdef.MIMERA_ERR_INVALID_PARAM; }
            // Both counts are ref and come back holding the sizes the library reports. If those
            // are smaller than the capacities passed in, reusing the same variables for the next
            // capture would offer the library less room unless the caller resets them to the array
            // lengths.
            return ZKFingerVein_CaptureFingerVeinImage(devHandle, fpImage, ref cbFPImage, fvImage, ref cbFVImage);
        }

        /// <summary>
        ///  采集掌垭的图像和模板;CaptureFingerVeinImageAndTemplate
        /// </summary>
        /// <param name="devHandle">设备句柄;Device Handle</param>
        /// <param name="fpImage">[out] 保存采集到的指纹图像数据(不可为空); Buffer for fpImage(Cannot be null)</param> 
        /// <param name="cbFPImage"> [in/out] [in] 图像的最大 长度;  [out]返回获取时候的实际长度;The maximum length of the finger print image;And The length of the actual will return when the callback </param>
        /// <param name="fvImage"> [out] 保存采集到的掌垭图像数据(可为NULL,二选一);  The memory area of the vein image taken（Optional, but cannot is null）</param>
        /// <param name="cbFVImage"> [in/out]  [in]给出fvImage的最大长度; [out]返回fvImage的实际大小 When [in], the actual memory size of the fvTemplate pointed to by fvTemplate; When [out], the length of the captured image is returned</param>
        /// <param name="fpTemplate"> [out] 保存从指纹图像数据提取的指纹特征模板(不可为空);   Buffer for fpTemplate(Cannot be null)</param>
        /// <param name="cbFPTemplate">  [in/out]  [in]给出fpTemplate的最大长度 ; [out]返回fpTemplate的长度 ; The maximum Length of fp template</param>
        /// <param name="fvTemplate">[out] 保存从掌垭模板图像数据提取到的掌垭特征模板(可为NULL); Optional Buffer for fvTemplate（choice）</param>
        /// <param name="cbFVTemplate"> [in/out]  [in]给出vetempate 的最大长度; [out]返回fvTemplate的长度; The maximum Length of fv template</param>
        /// <returns>若大于0表示成功，否则为错误码; For debugging purposes, see zkfvapi.log. Greater than 0 indicates correct result. For wrong error codes, please see the error code description</returns>
        public static int CaptureFingerVeinImageAndTemplate(System.IntPtr devHandle, Byte[] fpImage, ref int cbFPImage, Byte[] fvImage, ref int cbFVImage, Byte[] fpTemplate, ref int cbFPTemplate, Byte[] fvTemplate, ref int cbFVTemplate)
        {
            // A zero device handle is rejected before any buffer is examined.
            if (IntPtr.Zero == devHandle) { return zkfverrdef.MIMERA_ERR_INVALID_HANDLE; }
            // All four buffers must be non-null, so a caller wanting only one kind of data still
            // allocates the others. Only the two image sizes are compared with their arrays and
            // required to be positive; the two template capacities are passed through as the
            // caller set them.
            if (null == fpImage || null == fvImage || null == fpTemplate || null == fvTemplate || 
                fpImage.Length < cbFPImage || 0 >= cbFPImage || fvImage.Length < cbFVImage || 0 >= cbFVImage) { return zkfverrdef.MIMERA_ERR_INVALID_PARAM; }
            // All four counts are ref: each goes in as a capacity and comes back as the size the
            // library reports. The same variable-reuse rule applies as for CaptureFingerVeinImage,
            // and each template's returned size is the length to pass when that template is later
            // verified or searched.
            return ZKFingerVein_CaptureFingerVeinImageAndTemplate(devHandle, fpImage, ref cbFPImage, fvImage, ref cbFVImage, fpTemplate, ref cbFPTemplate, fvTemplate, ref cbFVTemplate);
        }

        /// <summary>
        /// 掌垭的1:1验证  Verification
        /// </summary>
        /// <param name="devHandle">设备句柄;Device Handle</param>
        /// <param name="type">验证类型 Verification Types 0 1</param>
        /// <param name="regTemplate">注册模板（先后顺序无关）Register Template (No order)</param>
        /// <param name="cbRegTemplate">注册模板长度 The size of the registration template</param>
        /// <param name="verTemplate"> 待验证的模板（先后顺序无关）To verify the template(No order)</param>
        /// <param name="cbVerTemplate">验证模板长度 The size of the verification template</param>
        /// <returns>若大于0表示成功，否则为错误码; greater than 0 the verification success, otherwise the error code is returned, including the validation fail</returns>
        public static int Verify(System.IntPtr devHandle, int type, Byte[] regTemplate, int cbRegTemplate, Byte[] verTemplate, int cbVerTemplate)
        {
            // A zero handle is rejected before the templates are examined.
            if (IntPtr.Zero == devHandle) { return zkfverrdef.MIMERA_ERR_INVALID_HANDLE; }
            // Only null arrays and non-positive lengths are rejected. The lengths are not compared
            // with the array sizes, and type is forwarded without a range check.
            if (null == regTemplate || null == verTemplate || 0 >= cbRegTemplate || 0 >= cbVerTemplate ) { return zkfverrdef.MIMERA_ERR_INVALID_PARAM; }
            return ZKFingerVein_Verify(devHandle, type, regTemplate, cbRegTemplate, verTemplate, cbVerTemplate);
        }

        /// <summary>
        ///  免压手指合并模板 (EX接口可支持指垭合并) MergeFP_Ex
        /// </summary>
        /// <param name="devHandle">设备句柄;Device Handle</param>
        /// <param name="tmp1">提取的第1份模板; The first template to be merged</param>
        /// <param name="tmp2">提取的第2份模板(可为NULL); The second template to be merged</param>
        /// <param name="tmp3">提取的第3份模板(可为NULL); The third template to be merged</param>
        /// <param name="count">tmp1,tmp2,tmp3的个数; The number of tmp1, tmp2, tmp3</param>
        /// <param name="regTmp">[out]合并后的注册模板 The merged registration template</param>
        /// <param name="cbRegTmp">[in/out] [in]注册模板分配的空间大小  [out]返回合并后的注册模板实际大小 [in]The space size allocated for the registration template  [out]Returns the actual size of the registered template after merging</param>
        /// <returns>若大于0表示成功，否则为错误码; For debugging purposes, see zkfvapi.log. Greater than 0 indicates correct result. For wrong error codes, please see the error code description</returns>
        public static int MergeFPEx(System.IntPtr devHandle, Byte[] tmp1, Byte[] tmp2, Byte[] tmp3, int count, Byte[] regTmp, ref int cbRegTmp)
        {
            // A zero handle is rejected before the templates are examined.
            if (IntPtr.Zero == devHandle) { return zkfverrdef.MIMERA_ERR_INVALID_HANDLE; }
            // tmp1 and the output buffer are required, and the output capacity must be positive.
            // regTmp.Length is not compared with cbRegTmp.
            if (null == regTmp || null == tmp1 || 0 >= cbRegTmp) { return zkfverrdef.MIMERA_ERR_INVALID_PARAM; }
            // Ties count to which inputs are present: with tmp2 null, count must be 1; with tmp2
            // set and tmp3 null, it must be 2; with all three set, it must be 3. For example, tmp1
            // and tmp2 set, tmp3 null and count 3 makes the second clause true and returns
            // invalid-param. The null != tmp1 tests are always true here because a null tmp1 was
            // already rejected, and any call that gets past this point has a count of 1, 2 or 3.
            if ((null != tmp1 && null == tmp2 && 1 != count) || (null != tmp1 && null != tmp2 && null == tmp3 && 2 != count) || (null != tmp1 && null != tmp2 && null != tmp3 && 3 != count))
            {
                return zkfverrdef.MIMERA_ERR_INVALID_PARAM;
            }
            // cbRegTmp is ref: it carries the allocated size in and the merged template's size
            // out. That returned size, not regTmp.Length, is the length to use when the merged
            // template is later passed with an explicit size.
            return ZKFingerVein_MergeFPEx(devHandle, tmp1, tmp2, tmp3, count, regTmp, ref cbRegTmp);
        }

        /// <summary>
        ///  初始化DB数据库;  InitializeDB
        /// </summary>
        /// <param name="devHandle">设备句柄;Device Handle</param>      
        /// <returns>失败返回0 否则成功;Returns 0 if failed otherwise success</returns>
        public static System.IntPtr DBInit(IntPtr devHandle)
        {
            // Unlike the store wrappers, this one forwards devHandle without a zero check.
            // IntPtr.Zero is the failure value for the returned store handle, and the store
            // wrappers below test for it before each native call.
            return ZKFingerVein_DBInit(devHandle);
        }

        /// <summary>
        /// 释放DB数据库;  UninitializeDB
        /// </summary>
        ///<param name="dbHandle">数据库缓存句柄; DB Handle</param>
        /// <returns>若大于0表示成功，否则为错误码;  If the value is greater than 0, indicates success, otherwise the error code</returns>
        public static int DBFree(IntPtr dbHandle)
        {
            // A zero handle returns invalid-handle, so passing the result of a failed DBInit here
            // never reaches the library.
            if (IntPtr.Zero == dbHandle) { return zkfverrdef.MIMERA_ERR_INVALID_HANDLE; }
            // The wrappers compare handles only with IntPtr.Zero. A handle freed here stays
            // non-zero in the caller's variable and would still pass the checks in later store
            // calls.
            return ZKFingerVein_DBFree(dbHandle);
        }

        /// <summary>
        ///  得到指定类型的模板数目;  Get the number of the register 
        /// </summary>
        ///<param name="type">模板类型 0   1 掌垭   Template type0:fp 1:fv</param>
        ///<param name="dbHandle">数据库缓存句柄; DB Handle</param>
        /// <returns>失败:如果type的类型错误则返回-1; 可以正常访问DB 但返回log数据库里指定类型的注册模板</returns>
        public static int DBCount(IntPtr dbHandle, int type)
        {
            // A zero store handle is rejected before the type is checked.
            if (IntPtr.Zero == dbHandle) { return zkfverrdef.MIMERA_ERR_INVALID_HANDLE; }
            // Accepts only 0 and 1. The value 2, which the import's documentation lists as hybrid,
            // returns invalid-param here.
            if (0 != type && 1 != type) { return zkfverrdef.MIMERA_ERR_INVALID_PARAM; }
            // The library's count and its failure values share this one int, and both are
            // forwarded as they come.
            return ZKFingerVein_DBCount(dbHandle, type);
        }

        /// <summary>
        /// 添加掌垭到DB数据库，returns the sequence number
        /// </summary>
        /// <param name="fvid">[out] 注册模板返回的编号; Number of registered template return</param>
        /// <param name="type">模板类型 0   1 掌垭   Template type0:fp 1:fv</param>
        /// <param name="dbHandle">数据库缓存句柄; DB Handle</param>
        /// <param name="tmp1">提取的第1份模板; The first template to add</param>
        /// <param name="tmp2">提取的第2份模板(可为NULL); The second template to add</param>
        /// <param name="tmp3">提取的第3份模板(可为NULL); The The third  template to add</param>
        /// <param name="count">提取模板的数量; The number of templates</param>
        /// <returns>若大于0表示成功，否则为错误码; If the value is greater than 0, indicates success, otherwise the error code</returns>
        public static int DBAddEx(IntPtr dbHandle, int type, Byte[] fvid, Byte[] tmp1, Byte[] tmp2, Byte[] tmp3, int count)
        {
            // A zero store handle is rejected before any argument is examined.
            if (IntPtr.Zero == dbHandle) { return zkfverrdef.MIMERA_ERR_INVALID_HANDLE; }
            // fvid receives the new entry's number, so it must be non-null, though its length is
            // not checked. count must lie between 1 and 3, and type must be 0 or 1.
            if (null == fvid || null == tmp1 || 0 >= count || 3 < count || (0 != type && 1 != type)) { return zkfverrdef.MIMERA_ERR_INVALID_PARAM; }
            // Same presence rule as MergeFPEx: tmp1 alone needs count 1, tmp1 and tmp2 need 2, and
            // all three need 3. For example, three templates with count 2 fail the third clause.
            if ((null != tmp1 && null == tmp2 && 1 != count) || (null != tmp1 && null != tmp2 && null == tmp3 && 2 != count) || (null != tmp1 && null != tmp2 && null != tmp3 && 3 != count))
            {
                return zkfverrdef.MIMERA_ERR_INVALID_PARAM;
            }
            // No template lengths are passed: only the handle, the type, the id buffer, the three
            // arrays and the count reach the library.
            return ZKFingerVein_DBAddEx(dbHandle, type, fvid, tmp1, tmp2, tmp3, count);
        }

        /// <summary>
        /// 从DB中删除指定模板 ; Number provide the sequence and delete the register template  
        /// </summary>
        /// <param name="fid">[in] 待删除的注册模板的编号; The serial number of the registration template to be deleted</param>
        /// <param name="type">模板类型 0   1 掌垭   Template type0:fp 1:fv</param>
        /// <param name="dbHandle">数据库缓存句柄; DB Handle</param>
        /// <returns>若大于0表示成功，否则为错误码; Returns greater than 0 equals success, otherwise returns error code</returns>
        public static int DBDel(IntPtr dbHandle, int type, Byte[] fid)
        {
            // A zero store handle is rejected before fid is examined.
            if (IntPtr.Zero == dbHandle) { return zkfverrdef.MIMERA_ERR_INVALID_HANDLE; }
            // fid must be non-null and type must be 0 or 1. Its contents and length are not
            // examined here; it carries the number an earlier DBAddEx wrote into its fvid buffer.
            if (null == fid ||( 0 != type && 1 != type)) { return zkfverrdef.MIMERA_ERR_INVALID_PARAM; }
            return ZKFingerVein_DBDel(dbHandle, type, fid);
        }

        /// <summary>
        ///  从DB中清除已注册的手指;  Delete_all Delete the registered finger
        /// </summary>
        /// <param name="type">模板类型 0   1 掌垭    Template type0:fp 1:fv </param>
        ///<param name="dbHandle">数据库缓存句柄; DB Handle</param>
        /// <returns>若大于0表示成功，否则为错误码;  If the value is greater than 0, indicates success, otherwise the error code</returns>
        public static int DBClear(IntPtr dbHandle, int type)
        {
            // A zero store handle is rejected before the type is checked.
            if (IntPtr.Zero == dbHandle) { return zkfverrdef.MIMERA_ERR_INVALID_HANDLE; }
            // Only types 0 and 1 can be cleared, one per call, so clearing both kinds takes two
            // calls, one with each value.
            if (0 != type && 1 != type) { return zkfverrdef.MIMERA_ERR_INVALID_PARAM; }
            return ZKFingerVein_DBClear(dbHandle, type);
        }

        /// <summary>
        ///  从DB中1：N识别掌垭模板，返回序号; Identifies the vein template and returns the sequence number
        /// </summary>
        /// <param name="dbHandle">数据库缓存句柄; DB Handle</param>
        /// <param name="type">模板类型 0   1 掌垭   Template type0:fp 1:fv;检索哪个库的模板 0 表示指垭 1 表示掌垭</param>
        /// <param name="verTemplate">验证的掌垭模板; Vein template for verification</param>
        /// <param name="cbVerTemplate">验证的掌垭模板长度; Length of vein template for verification</param>
        /// <param name="id">识别成功后返回的注册模板序列号
        ///    提供id以及score（identify）; The sequence number of the registration template returned after a successful identification.Located above, the pitch can be returned. </param>
        /// <param name="score">[out] 识别成功后返回的分数 (返回的socre可以不给出） The score returned after the recognition was successful (return to socre not given)</param>
        /// <returns>若大于0表示成功，否则为错误码; greater than 0 the verification success, otherwise the error code is returned, including the identification fail</returns>
        public static int DBIdentify(IntPtr dbHandle, int type, Byte[] verTemplate, int cbVerTemplate, Byte[] id, ref int score)
        {
            // A zero store handle is rejected before the template is examined.
            if (IntPtr.Zero == dbHandle) { return zkfverrdef.MIMERA_ERR_INVALID_HANDLE; }
            // The template, the id buffer and a positive length are required, and type must be 0
            // or 1. score needs no check because a ref int cannot be null.
            if (null == verTemplate || null == id || 0 >= cbVerTemplate || (0 != type && 1 != type)) { return zkfverrdef.MIMERA_ERR_INVALID_PARAM; }
            // On success the library fills id with the matched entry's number and score with its
            // score. Neither id.Length nor cbVerTemplate is compared with anything before the
            // call.
            return ZKFingerVein_DBIdentify(dbHandle, type, verTemplate, cbVerTemplate, id, ref score);
        }

        /// <summary>
        ///  从DB中混合识别对应的掌垭模板，返回序号; Identifies the mixed vein template and returns the sequence number
        /// </summary>
        /// <param name="dbHandle">数据库缓存句柄; DB Handle</param>
        /// <param name="mode"> 0指垭 1掌垭  2 混合; 0 fingervein  1 viervein  2 fuse</param>
        /// <param name="verFPTemplate">验证的指纹模板; Vein template for verification</param>
        /// <param name="cbVerFPTemplate">验证的指纹模板长度; Length of vein template for verification</param>
        /// <param name="verFVTemplate">验证的掌垭模板; Vein template for verification</param>
        /// <param name="cbVerFVTemplate">验证的掌垭模板长度; Length of vein template for verification</param>
        /// <param name="id">识别成功后返回的注册模板序列号
        ///    提供id以及score（identify）; The sequence number of the registration template returned after a successful identification</param>
        /// <param name="score">[out] 识别成功后返回的分数 (返回的socre可以不给出) The score returned after the recognition was successful (return to socre not given)</param>
        /// <returns>若大于0表示成功，否则为错误码;  If the value is greater than 0, indicates success, otherwise the error code</returns>
        public static int DBHybridIdentify(IntPtr dbHandle, int mode, Byte[] verFPTemplate, int cbVerFPTemplate, Byte[] verFVTemplate, int cbVerFVTemplate, Byte[] id, ref int score)
        {
            // A zero store handle is rejected before the templates are examined.
            if (IntPtr.Zero == dbHandle) { return zkfverrdef.MIMERA_ERR_INVALID_HANDLE; }
            // Both the fingerprint and vein templates are required, with positive lengths,
            // whatever the mode. So a mode 0 or 1 search still needs both arrays, and mode itself
            // must be 0, 1 or 2.
            if (null == verFPTemplate || null == verFVTemplate || null == id || 0 >= cbVerFPTemplate || 0 >= cbVerFVTemplate || (0 != mode && 1 != mode && 2 != mode)) { return zkfverrdef.MIMERA_ERR_INVALID_PARAM; }
            // id and score are filled by the library as in DBIdentify; the wrapper only forwards
            // them.
            return ZKFingerVein_DBHybridIdentify(dbHandle, mode, verFPTemplate, cbVerFPTemplate, verFVTemplate, cbVerFVTemplate, id, ref score);
        }

        /// <summary>
        ///  设置存储相关的阈值，取值请参考【自定义常量】中的阈值一栏。SetThreshold
        /// </summary>
        /// <param name="hDBCache">数据缓存; data cache</param>
        /// <param name="code">参考【自定义常量】中的阈值一栏 Threshold parameters</param>
        /// <param name="value">当前参数值; value</param>
        /// <returns>成功则返回 0 failed otherwise success</returns>
        public static int SetThreshold(IntPtr hDBCache, int code, int value)
        {
            // Only the handle is checked. code and value are passed as given, so a code the
            // library does not recognise is left for the library to reject.
            if (IntPtr.Zero == hDBCache) { return zkfverrdef.MIMERA_ERR_INVALID_HANDLE; }
            return ZKFingerVein_SetThreshold(hDBCache, code, value);
        }

        /// <summary>
        /// 获取存储相关的阈值，取值请参考【自定义常量】中的阈值一栏。GetThreshold
        /// </summary>
        /// <param name="hDBCache">数据缓存; data cache</param>
        /// <param name="code">参考【自定义常量】中的阈值一栏 Threshold parameters</param>
        /// <param name="value">获取当前参数值; value</param>
        /// <returns>成功则返回 0 failed otherwise success</returns>
        public static int GetThreshold(IntPtr hDBCache, int code, ref int value)
        {
            // Same handle-only check as SetThreshold. value is ref, so the library writes the
            // current setting into the caller's variable.
            if (IntPtr.Zero == hDBCache) { return zkfverrdef.MIMERA_ERR_INVALID_HANDLE; }
            return ZKFingerVein_GetThreshold(hDBCache, code, ref value);
        }

        #endregion

        #region Utils

        /// <summary>
        /// Reads the first four bytes of buf as an int through BitConverter, which follows the
        /// machine's byte order. On little-endian hardware {0x02, 0x01, 0x00, 0x00} gives 258,
        /// which makes this the inverse of Int2ByteArray. Bytes after index 3 are ignored.
        /// </summary>
        public bool ByteArray2Int(byte[] buf, ref int value)
        {
            // A null buffer returns false and leaves value as the caller set it.
            if (null == buf)
            { return false; }
            // Checked before reading because BitConverter.ToInt32 throws when fewer than four
            // bytes follow index 0. A short buffer therefore returns false instead, again leaving
            // value unchanged.
            if (buf.Length < 4)
            { return false; }
            // Only reached with at least four bytes, so the read cannot run past the array.
            value = BitConverter.ToInt32(buf, 0);
            return true;
        }

        /// <summary>
        /// Writes value into buf[0] to buf[3], least-significant byte first. For example, 258
        /// becomes {0x02, 0x01, 0x00, 0x00} and -1 becomes four 0xFF bytes. A null or
        /// shorter-than-four buffer returns false with nothing written, and bytes past index 3 are
        /// never touched.
        /// </summary>
        public bool Int2ByteArray(int value, byte[] buf)
        {
            // Nothing is written when there is no buffer.
            if (null == buf)
            { return false; }
            // The length is checked before any write, so a short buffer is left entirely unchanged
            // rather than partly filled.
            if (buf.Length < 4)
            { return false; }
            // Each mask keeps one byte of value, and the shift moves it down to the low position
            // before the cast to byte.
            buf[0] = (byte)(value & 0xFF);
            buf[1] = (byte)((value & 0xFF00) >> 8);
            buf[2] = (byte)((value & 0xFF0000) >> 16);
            // The top byte is shifted before masking. 0xFF000000 does not fit in an int, so a
            // mask-first form would use a uint literal and turn the expression into a long.
            // Masking after a 24-bit right shift also clears the sign bits that an arithmetic
            // shift copies in for negative values.
            buf[3] = (byte)((value >> 24) & 0xFF);
            // Reaching here means all four bytes were written.
            return true;
        }
        #endregion
    }
}
