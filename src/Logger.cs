/*
 * Exposes one static log, created once under the name GenericNameEvaluator, which callers reach
 * through Instance.
 */
using Dotnet.Commons.Logging;

namespace Welbetor.IA.iPCS.Platform.View.Graphic.GenericName.GenericNameEvaluator
{
    class Logger
    {
        private static ILog logger = LogFactory.GetLogger("GenericNameEvaluator");

        public static ILog Instance
        {
            get
            {
                return logger;
            }
        }
    }
}
