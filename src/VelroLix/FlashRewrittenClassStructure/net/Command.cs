/*
 * Builds one outgoing protocol command and serializes it. The constructor resolves the name to a
 * short id and its info through Protocol, and rejects argument lists whose length differs from the
 * declared argsOut. ToByteArray writes a four-byte zero where the length goes, then the id as a
 * short, then each argument in order through writeToByteArray. writeToByteArray writes scalars by
 * their declared CommandDataType and arrays as a short element count followed by the elements.
 */
namespace VelroLix.FlashRewrittenClassStructure.net
{
    using FlashSubstitutes;
    using FlashSubstitutes.flash.utils;

    // Converted from Flash ActionScript
    public class Command
    {
        private short _id;
        private Protocol.CommandsStruct _info;
        private FlashArray _args;

        public Command(string name, FlashArray args) {
            _id = Protocol.GetCommandId(name);
            _info = Protocol.GetCommandInfo(_id);
            _args = args;
            // A null args list skips this check. If argsOut declares 2 types and 3 arguments are
            // given, the constructor throws ApplicationException.
            if (args != null && args.Length != _info.argsOut.Length)
            {
                throw new System.ApplicationException(string.Format("Command \"{0}\": incorrect number of arguments. Need {1}, got {2}", name, _info.argsOut.Length, args.Length));
            }
        }

        /// <summary>
        /// With argsOut {Byte, Int} and args {5, 300} the result is 11 bytes: 4 zero bytes, 2 for
        /// the id, 1 for 5 and 4 for 300.
        /// </summary>
        public FlashByteArray ToByteArray() {
            FlashByteArray ba = new FlashByteArray();
            // Reserves four bytes for the length; this method leaves them zero.
            ba.WriteUnsignedInt(0); // for length
            ba.WriteShort(_id);
            writeToByteArray(ba, _args, _info.argsOut);

            return ba;
        }

        /// <summary>
        /// For arrays it recurses, wrapping the count and each element in one-item argument and
        /// type lists, so every value ends up written by the scalar switch. For type [Short] and
        /// argument [7, 8] it writes three shorts: the count 2, then 7, then 8.
        /// </summary>
        private void writeToByteArray(FlashByteArray byteArray, FlashArray args, FlashArray argsTypes) {
            for (var i = 0; i < argsTypes.Length; i++)
            {
                if (argsTypes[i] is object[])
                {
                    int arrayDataLength = (int)(args[i] as FlashArray).Length;
                    // The element count goes through the Short case, so Convert.ToInt16 throws
                    // OverflowException for arrays longer than 32767.
                    writeToByteArray(byteArray, new FlashArray { arrayDataLength }, new FlashArray { CommandDataType.Short });
                    int dimensions = (argsTypes[i] as object[]).Length;
                    // If the type array holds more than one entry, an error is logged and only the
                    // count is written, with no elements after it.
                    if (dimensions > 1)
                    {
                        TMLogger.instance.error("Command.writeToByteArray: multidimension array");
                    }
                    else
                    {
                        for (var j = 0; j < arrayDataLength; j++)
                        {
                            writeToByteArray(byteArray, new FlashArray { (args[i] as FlashArray)[j] }, new FlashArray { (((FlashArray)argsTypes[i])[0]) });
                        }
                    }
                }
                else
                {
                    // The Convert calls throw OverflowException when a value does not fit its
                    // declared type, for example 300 declared as Byte.
                    switch ((CommandDataType)argsTypes[i])
                    {
                        case CommandDataType.Byte:
                            byteArray.WriteByte(System.Convert.ToByte(args[i]));
                            break;
                        case CommandDataType.Short:
                            byteArray.WriteShort(System.Convert.ToInt16(args[i]));
                            break;
                        case CommandDataType.Int:
                            byteArray.WriteInt(System.Convert.ToInt32(args[i]));
                            break;
                        case CommandDataType.Uint:
                            byteArray.WriteUnsignedInt(System.Convert.ToUInt32(args[i]));
                            break;
                        // Any CommandDataType without a case here throws instead of writing
                        // anything.
                        default:
                            throw new System.ApplicationException(string.Format("Command.toByteArray: unknown type: {0}", (CommandDataType)argsTypes[i]));
                    }
                }
            }
        }
    }
}
