/*
 * A generic contract for adornments on containers: list, test, add, update and remove an adornment
 * at a point with a placement, plus a clear that takes no container.
 */
using Telerik.BlackDragon.Client.UI.Editor;
using System.Collections.Generic;
using System.Windows;

namespace Telerik.BlackDragon.Client.UI.Services
{
    public interface IAdornmentService<TContainer, TAdornment>
    {
        IEnumerable<TAdornment> GetAdornments(TContainer container);

        bool HasAdornment(TContainer container, TAdornment adornment);

        bool AddAdornment(TContainer container, TAdornment adornment, Point location, AdornmentPlacement placement);

        bool UpdateAdornment(TContainer container, TAdornment adornment, Point location, AdornmentPlacement placement);

        bool RemoveAdornment(TContainer container, TAdornment adornment);

        void ClearAdornments();
    }
}
