using System;
using ZChatClient;

// Loads the image file named on the command line as a custom emoticon; a file that is no image
// is deleted.
class Program
{
    static void Main(string[] args)
    {
        var emoticon = new ImageEntity(args[0]);
        if (emoticon.Image == null)
        {
            Console.WriteLine("{0} is no image and was deleted", args[0]);
            return;
        }
        Console.WriteLine("name: {0}", emoticon.Name);
        Console.WriteLine("size: {0}x{1}", emoticon.Image.Width, emoticon.Image.Height);
        Console.WriteLine("MD5: {0}", emoticon.MD5);
    }
}
