/*
 * Renders an exception as one text block with its type, message, stack trace and inner exception.
 * It then appends the loader exceptions of a type-load failure, or the errors of a composition
 * failure, each under a numbered label.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.ComponentModel.Composition;

namespace Bribebex.Core
{
    /// <summary>
    /// 异常辅助类
    /// </summary>
    public static class ExceptionHelper
    {
        /// <summary>
        /// 显示异常详细信息
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ToFullString(this Exception exception)
        {
            // Each inner exception is rendered by a recursive call, so a chain of any depth nests
            // into one string. A null inner exception formats as an empty field.
            String message = string.Format("Type\t{0}\nMessage\t{1}\nStackTrace\t{2}\nInnerException\t{3}", exception.GetType(), exception.Message, exception.StackTrace, exception.InnerException?.ToFullString());

            if (exception is ReflectionTypeLoadException typeLoadException)
            {
                for (int i = 0; i < typeLoadException.LoaderExceptions.Length; i++)
                {
                    message += string.Format("\nLoaderExceptions {0}", i);
                    message += typeLoadException.LoaderExceptions[i]?.ToFullString();
                }
            }
            else if (exception is CompositionException compositionException)
            {
                for (int i = 0; i < compositionException.Errors.Count; i++)
                {
                    message += string.Format("\nComposition {0}", i);
                    message += compositionException.Errors[i].Exception?.ToFullString();
                }
            }

            return message;
        }
    }
}
