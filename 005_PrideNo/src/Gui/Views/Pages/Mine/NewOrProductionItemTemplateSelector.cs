/*
 * Picks a data template for each list item: a string item gets NewTemplate, a
 * WallpaperItemViewModel gets ProductionTemplate.
 */
using PrideNo.Gui.ViewModels;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace PrideNo.Gui.Views.Pages.Mine
{
    public class NewOrProductionItemTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// 新建模板
        /// </summary>
        public DataTemplate NewTemplate { get; set; }
        /// <summary>
        /// 作品模板
        /// </summary>
        public DataTemplate ProductionTemplate { get; set; }

        /// <summary>
        /// 选择一个模板返回
        /// </summary>
        protected override DataTemplate SelectTemplateCore(object item)
        {
            // The types are compared exactly, so a subclass of either type does not match and
            // falls through to null.
            if (item.GetType() == typeof(string))
            {
                return NewTemplate;
            }
            else if (item.GetType() == typeof(WallpaperItemViewModel))
            {
                return ProductionTemplate;
            }
            // Any other item type gets no template from this selector.
            return null;
        }
    }
}
