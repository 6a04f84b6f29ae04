/*
 * The static Create method has no work to perform and returns an already completed task, so
 * awaiting it finishes at once.
 */
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;


namespace ZalroZa.Building.Architecture
{
    class CloudWallCreator
    {
        CloudWallCreator()
        {

        }

        public static Task Create()
        {
            return Task.CompletedTask;
        }
    }
}
