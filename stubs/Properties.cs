// The tests alone may mark a product paid or make an ad ready on the billing and ad stand-ins.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Game.Tests")]
