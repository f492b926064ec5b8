namespace raksha
{
    public static class ProtoExtensions
    {
        /// <summary>Reads an item of the given type from bytes in the raksha wire format.</summary>
        public static T FromBytes<T>(this byte[] bytes) where T : ProtoItem
        {
            return ProtoInput.FromBytes<T>(bytes);
        }
    }
}
