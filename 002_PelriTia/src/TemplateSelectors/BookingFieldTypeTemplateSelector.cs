/*
 * Picks the input template for one booking form field from its FieldType, giving text, email,
 * telephone or number entry; unknown field types fall back to TextTemplate.
 */
namespace PelriTia.TemplateSelectors;

using Microsoft.Maui.Controls;
using PelriTia.Models;

public class BookingFieldTypeTemplateSelector : DataTemplateSelector
{
    public DataTemplate TextTemplate { get; set; }
    public DataTemplate EmailTemplate { get; set; }
    public DataTemplate TelTemplate { get; set; }
    public DataTemplate NumberTemplate { get; set; }

    protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
    {
        if (item is OptionRequiredItemModel field)
        {
            return field.FieldType switch
            {
                FieldType.text => TextTemplate,
                FieldType.email => EmailTemplate,
                FieldType.tel => TelTemplate,
                FieldType.number => NumberTemplate,
                _ => TextTemplate
            };
        }
        // Reached when the item is not an OptionRequiredItemModel, including a null item, since
        // the type pattern never matches null.
        return TextTemplate;
    }
}
