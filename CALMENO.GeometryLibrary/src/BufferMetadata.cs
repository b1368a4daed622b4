/*
 * Describes one OpenGL buffer as an immutable value: its GL id, its element count, its byte size,
 * its binding target and its usage hint. Because no field can change after construction, callers
 * update a buffer by storing a whole new value.
 */
using OpenTK.Graphics.OpenGL;


namespace CALMENO.GeometryLibrary
{
    public struct BufferMetadata
    {
        private int _id;
        private int _length;
        private int _size;
        private BufferTarget _target;
        private BufferUsageHint _usage;


        /// <summary>
        /// Starts with id 0 and length 0, so IsValid is false until a filled value replaces this
        /// one; only target and usage are kept.
        /// </summary>
        public BufferMetadata (BufferTarget target, BufferUsageHint usage)
        { 
            _id = 0; 
            _length = 0;
            _size = 0; 
            _target = target;
            _usage = usage;
        }
        public BufferMetadata (int id, int length, int size, BufferTarget target, BufferUsageHint usage)
        { 
            _id = id; 
            _length = length; 
            _size = size; 
            _target = target;
            _usage = usage;
        }
        public BufferMetadata (BufferMetadata buffer)
        { 
            _id = buffer.Id; 
            _length = buffer.Length; 
            _size = buffer.Size;
            _target = buffer.Target;
            _usage = buffer.Usage;
        }


        public int Id => _id;
        public int Length => _length;
        public int Size => _size;
        /// <summary>
        /// Draw code skips a buffer unless it has a positive id and at least one element, so an
        /// allocated but empty buffer also counts as invalid.
        /// </summary>
        public bool IsValid => Id > 0 && Length > 0;
        public BufferTarget Target => _target;
        public BufferUsageHint Usage => _usage;
    }
}
