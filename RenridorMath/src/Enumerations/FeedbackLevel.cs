/*
 * Five feedback levels valued one to five, so default zero names none.
 */
namespace Enumerations
{
    enum FeedbackLevel
    {
        First = 1,
        Second = 2,
        Third = 3,
        Fourth = 4,
        Fifth = 5
    }
}
