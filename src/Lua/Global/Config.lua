-- Client-side switches of the Lua layer (the Config global); nothing in this project reads one.
return {}
