/// 
/// Tidy's own C types, as tidy.h and tidybuffio.h declare them
/// 
public struct _TidyDoc { public int _opaque; }
public struct _TidyNode { public int _opaque; }
public struct _TidyAttr { public int _opaque; }

/// <summary>
/// The layout must match TidyBuffer in tidybuffio.h, because the code reads it through pointers.
/// </summary>
public unsafe struct _TidyBuffer
{
    public void* allocator;
    public byte* bp;
    public uint size;
    public uint allocated;
    public uint next;
}
