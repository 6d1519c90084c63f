/*
 * Declares an empty service class with no members or behavior.
 */
using Common.UI.Utils;
using Common.Utils;

namespace PrideNo.Services;

public class DetailStorageService
{
}
