-- Client-side switches of the Lua layer.
return {
    Debug = true,
}
