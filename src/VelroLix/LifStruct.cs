/*
 * Plain data record: an id plus background and data time/size pairs.
 */
namespace VelroLix
{
    public struct LifStruct
    {
        public int Id;
        public int BackgroundTime;
        public int BackgroundSize;
        public int DataTime;
        public int DataSize;
        /// <summary>
        /// Argument order maps time, size to Background and mTime, mSize to Data.
        /// </summary>
        public LifStruct(int id, int time, int size, int mTime, int mSize) { Id = id; BackgroundTime = time; BackgroundSize = size; DataTime = mTime; DataSize = mSize; }
    }
}
