using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Utilities
{
    /// 
    /// Converts strings to and from the UTF-8 that libTidy takes and gives
    /// 
    public class TidyString
    {
        /// 
        /// Gets the string as NUL terminated UTF-8 bytes
        /// 
        public static byte[] getBytes(string str)
        {
            // The appended NUL ends the string on the C side, and the array length counts it.
            return Encoding.UTF8.GetBytes(str + "\0");
        }

        /// 
        /// Gets a string that libTidy gives, null if there is none
        /// 
        public static unsafe string getString(sbyte* psz)
        {
            // A null pointer gives null, not an empty string.
            return Marshal.PtrToStringUTF8((IntPtr)psz);
        }

        /// 
        /// Gets the text in a libTidy buffer
        /// 
        public static unsafe string getString(_TidyBuffer* pBuf)
        {
            // This reads exactly size bytes, so bp need not end in NUL.
            return new string((sbyte*)pBuf->bp, 0, (int)pBuf->size, Encoding.UTF8);
        }
    }
}
