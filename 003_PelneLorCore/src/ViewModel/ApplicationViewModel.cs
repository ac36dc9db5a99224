/*
 * Empty class with a constructor and no members.
 */
using PelneLor.Core.Model;

namespace PelneLor.Core.ViewModel
{
    public class ApplicationViewModel
    {
        public ApplicationViewModel()
        {
        }
    }
}
