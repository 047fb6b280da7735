/*
 * Holds an image URL and a response code as public fields.
 */
namespace GALVAFEN
{
    public class CourseResponse
    {
        public string imgurl;
        public string ResponseCode;
    }
}
