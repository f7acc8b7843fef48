/*
 * Turns an object into bytes and back; BinarySerializer implements it.
 */
namespace FatalFight
{
    public interface ISerializer
    {
        T DeserializeBytes<T>(byte[] data);

        byte[] SerializeToBytes<T>(T obj);
    }
}
