using RalsaZo.Models.Attributes;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace RalsaZo.Utils
{
    /// <summary>
    /// Turns the properties of obj that carry a given attribute type into named, JSON-serialized
    /// entries.
    /// </summary>
    public class SerializeProperties<T>
    {
        private readonly T obj;

        public SerializeProperties(T obj)
        {
            this.obj = obj;
        }

        public IEnumerable<IndividualProperty> SerializePropertyWithCustomAttribute(ICustomAttribute customAttribute)
        {
            var listOfProperties = new List<IndividualProperty>();

            foreach (PropertyInfo prop in obj.GetType().GetProperties())
            {
                // Only the attribute's runtime type is matched; the values of the passed instance
                // are ignored, and inherited attributes are not searched.
                var attribute = prop.GetCustomAttributes(customAttribute.GetType(), false).FirstOrDefault();

                if (attribute != null)
                {
                    // Page entries are added before the whole-property entry, so a paginated
                    // property yields "Name/1".."Name/n" followed by "Name".
                    Pagination(listOfProperties, prop, attribute);

                    listOfProperties.Add(new IndividualProperty(prop.Name, JsonHelper.Serialize(prop.GetValue(obj), true, false, false)));
                }
            }

            return listOfProperties;
        }

        /// <summary>
        /// Faz a paginação dos dados.
        /// </summary>
        /// <param name="list">Lista que estará recebendo os dados paginados.</param>
        /// <param name="prop">A propriedade que está sendo paginada.</param>
        /// <param name="attribute">O atributo encontrado na propriedade.</param>
        private void Pagination(List<IndividualProperty> list, PropertyInfo prop, object attribute)
        {
            // Any attribute matched here is cast to EndpointAttribute, so a different attribute
            // type throws InvalidCastException.
            var endPointAttribute = (EndpointAttribute)attribute;

            if (endPointAttribute.Pagination > 0)
            {
                // A paginated property must implement IList; a null value throws when PageArray
                // reads Count.
                var propertyValue = (IList)prop.GetValue(obj);
                var paginationResult = PageArray(propertyValue, endPointAttribute.Pagination);

                for (int i = 0; i < paginationResult.Count(); i++)
                {
                    list.Add(new IndividualProperty(string.Format("{0}/{1}", prop.Name, i + 1), JsonHelper.Serialize(paginationResult[i], true, false, false)));
                }
            }
        }

        /// <summary>
        /// Pega um pedaço de uma lista.
        /// </summary>
        /// <param name="data">Lista de onde o pedaço será retirado.</param>
        /// <param name="index">Posição de onde o pedaço começa.</param>
        /// <param name="length">Tamanho do pedaço a ser retornado.</param>
        /// <returns>Um IEnumerable com o tamanho solicitado de itens.</returns>
        private IEnumerable SubArray(IList data, int index, int length)
        {
            // Clamps the last page. Example: Count 7, index 6, length 3 gives length 1.
            if (index + length > data.Count)
                length = data.Count - index;

            List<object> result = new List<object>();
            for (int i = index; i < index + length; i++)
                result.Add(data[i]);

            return result;
        }

        /// <summary>
        /// Faz a paginacao de uma lista.
        /// </summary>
        /// <param name="data">Lista de dados a ser paginada.</param>
        /// <param name="length">Tamanho da página.</param>
        /// <returns>Uma lista de IEnumerables com os dados paginados.</returns>
        private List<IEnumerable> PageArray(IList data, int length)
        {
            var list = new List<IEnumerable>();

            // Example: 7 items with page size 3 give pages of 3, 3 and 1 items; an empty list
            // gives no pages.
            for (int i = 0; i < data.Count; i += length)
            {
                var value = SubArray(data, i, length);
                list.Add(value);
            }

            return list;
        }
    }
}
