/*
 * Converts raw command-line arguments into name/value settings on a QcConnectionPreparedAgruments
 * object, and accepts the arguments only when there are at least that type's minimum number.
 */
using IXVEVO.Utt.Common.CommandLine;

namespace IXVEVO.Utt.QcConnection.CommandLine
{
    public class QcCommandLineHandler : UttCommandLineHandler
    {
        public QcCommandLineHandler(IUttCommandLineArgumentsProcessor argumentsProcessor)
            : base(argumentsProcessor)
        {
        }

        protected override IPreparedArguments PrepareArgumentsFromCommandLine(string[] args)
        {
            int counter = 0;

            QcConnectionPreparedAgruments preparedArguments = new QcConnectionPreparedAgruments();

            // Consumes arguments in pairs, name then value, so an odd trailing argument is
            // dropped: with five args, pairs (0,1) and (2,3) are set and index 4 is ignored.
            while (counter + 1 < args.Length)
            {
                preparedArguments.SetArgument(args[counter], args[counter + 1]);
                counter += 2;
            }

            return preparedArguments;
        }

        protected override bool AreCommandLineArgumentsValid(string[] args)
        {
            // Checks only the count, not the names or the values.
            return args.Length >= QcConnectionPreparedAgruments.MinNumberOfArguments;
        }
    }
}
