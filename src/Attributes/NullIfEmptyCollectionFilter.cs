using Microsoft.AspNetCore.Mvc.Filters;
using Norrador.Core.Extensions;
using Norrador.Core.Extensions.EnumerableExtensions;

namespace Norrador.Core.Hosting.Attributes
{
    /// <summary>
    /// Фильтр для обработки контроллеров, преобразует пустые коллекции в null.
    /// </summary>
    public sealed class NullIfEmptyCollectionFilter : IAsyncActionFilter
    {
        public async Task OnActionExecutionAsync(ActionExecutingContext context, ActionExecutionDelegate next)
        {
            foreach (var arg in context.ActionArguments.Values)
            {
                ProcessObjectRecursively(arg);
            }

            await next();
        }

        /// <summary>
        /// Рекурсивно обрабатывает объект, обновляя пустые коллекции на null где необходимо.
        /// </summary>
        private static void ProcessObjectRecursively(object? obj)
        {
            // Базовые проверки.
            if (obj == null || obj is string || obj is CancellationToken)
                return;

            // Если объект является IEnumerable, то обрабатываем элементы рекурсивно.
            if (obj is System.Collections.IEnumerable enumerable)
            {
                foreach (var item in enumerable)
                {
                    if (item != null)
                    {
                        ProcessObjectRecursively(item);
                    }
                }
                return;
            }

            // Получаем метаданные
            var metadata = NullIfEmptyCollectionsCacheService.GetMetadata(obj.GetType());

            // Обрабатываем коллекции на текущем уровне (только settable свойства)
            foreach (var collectionInfo in metadata.CollectionMembers)
            {
                var collection = collectionInfo.Getter(obj);
                collectionInfo.Setter(obj, ((System.Collections.IEnumerable)collection).NullIfEmpty());
            }

            // Рекурсивно обрабатываем вложенные объекты
            foreach (var nestedGetter in metadata.NestedMembers)
            {
                var nestedObj = nestedGetter(obj);
                
                if (nestedObj != null)
                {
                    ProcessObjectRecursively(nestedObj);
                }
            }
        }
    }
}
